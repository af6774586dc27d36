/*
 * Shows the avatar of the next friend to beat and the points still needed to pass them. It
 * refreshes on every score change and hides itself when there is no such friend.
 */
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NextFriendScore : MonoBehaviour
{
    [SerializeField]
    private Image _avatar;
    [SerializeField]
    private Text _score;

    private Friend _nextFriend = null;

    private IEnumerator Start()
    {
        // Waits for level generation. If LevelReached is below 0, it hides itself without
        // subscribing to score changes.
        while (!Singleton<_WildCity.Map.MapManager>.Instance.LevelGenerationDone)
        {
            yield return null;
        }
        if (CloudOnce.CloudVariables.LevelReached < 0)
        {
            gameObject.SetActive(false);
            yield break;
        }
        Singleton<ScoreManager>.Instance.ScoreChanged += ChangeFriendAvatar;
        if (Singleton<FacebookHandler>.Instance != null)
        {
            _nextFriend = Singleton<FacebookHandler>.Instance.FindNextFriend();
        }
        ChangeFriendAvatar();
    }

    private void ChangeFriendAvatar()
    {
        if (_nextFriend == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else if (Singleton<ScoreManager>.Instance.ScoreTotal >= _nextFriend.Score)
        {
            // Once the total reaches the current friend's score, the next friend is fetched. For
            // example, at a total of 1200 a friend at 1000 is passed; if the next one has 1500,
            // the widget shows 300.
            _nextFriend = Singleton<FacebookHandler>.Instance.FindNextFriend();
        }

        if (_nextFriend != null)
        {
            _avatar.sprite = _nextFriend.Avatar;
            _score.text = (_nextFriend.Score - Singleton<ScoreManager>.Instance.ScoreTotal).ToString();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
