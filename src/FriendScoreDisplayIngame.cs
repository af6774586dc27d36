using UnityEngine;
using UnityEngine.UI;

public class FriendScoreDisplayIngame : MonoBehaviour
{
    [SerializeField]
    private Image _avatar;

    [SerializeField]
    private Text _score;

    public void SetInfo(Sprite avatar, int score)
    {
        // A null avatar keeps whatever sprite the image already has.
        if (avatar != null)
        {
            _avatar.sprite = avatar;
        }

        _score.text = score.ToString();
    }
}
