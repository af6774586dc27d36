/*
 * Flies a bird in from behind and above the player, attaches it to the player while a flight
 * lasts, then sends it off ahead and upward. StartFlight and EndFlight each complete the other's
 * running tween first, so calls in quick succession still leave the bird in a consistent place.
 * The _fixToPlayer flag is set when the approach tween finishes, and it lets Update pin the bird
 * to the player.
 */
using _WildCity;
using DG.Tweening;
using PathologicalGames;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class Bird : Singleton<Bird>
{
    [SerializeField]
    private AudioClip _pickupSound;

    [SerializeField]
    private AudioClip _flightLoop;

    private bool _fixToPlayer;
    private Tweener _endTween;
    private Tweener _startTween;

    private AudioSource _loop;

    public void StartFlight()
    {
        if (_endTween != null && _endTween.IsActive())
        {
            _endTween.Complete();
        }

        // The start point is 7 units back along the player's distance axis and 7 units up.
        this.transform.position = Player.Instance.transform.position - Player.Instance.DistanceAxis * 7f + new Vector3(0, 7, 0);
        this.transform.rotation = Player.Instance.transform.rotation;

        this.DelayExec(0f, () =>
        {
            // SetSpeedBased makes 10 a speed in units per second rather than a duration. With a
            // unit-length axis the start point is about 9.9 units away, so the approach takes
            // about one second. The target is where the player was when the tween was created.
            _startTween = transform.DOMove(Player.Instance.transform.position, 10f).SetSpeedBased().SetEase(Ease.Linear).OnComplete(() =>
               {
                   _fixToPlayer = true;
                   Singleton<AudioManager>.Instance.PlayEffect(_pickupSound);
                   _loop = Singleton<AudioManager>.Instance.PlayEffect(_flightLoop, -1, true);
               });
        });
    }

    private void Update()
    {
        if (_fixToPlayer)
        {
            this.transform.position = Player.Instance.transform.position;
            this.transform.rotation = Player.Instance.transform.rotation;
        }
    }

    public void EndFlight()
    {
        if (_startTween != null && _startTween.IsActive())
        {
            // Completing the approach also runs its OnComplete, which attaches the bird and starts
            // the loop, so the branch below then detaches it and stops that loop.
            _startTween.Complete();
        }

        if (_fixToPlayer)
        {
            _loop.Stop();
            Destroy(_loop);

            _fixToPlayer = false;
            // The bird leaves 30 units ahead and 20 up at the same speed of 10.
            var pos = this.transform.position + Player.Instance.DistanceAxis * 30;
            pos.y += 20f;
            _endTween = transform.DOMove(pos, 10f).SetSpeedBased().SetEase(Ease.Linear);
        }
    }
}
