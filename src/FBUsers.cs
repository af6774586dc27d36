/*
 * Drives one leaderboard row: it shows a friend's name, score, rank and avatar, moves itself under
 * the leaderboard, and highlights the local player. SetUser fills the row and chooses between the
 * score, a collect-reward button and a next-reward panel. CollectReward, guarded by a flag, starts
 * a coroutine that hides the button and passes the stored friend to the FacebookHandler singleton.
 * Awake must run before SetUser so the background color it restores is captured.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using THUtils;

public class FBUsers : MonoBehaviour {

	[SerializeField]
	private Transform _avatar;
	[SerializeField]
	private Text _score;
	[SerializeField]
	private Text _name;
	[SerializeField]
	private Text _placement;
	[SerializeField]
	private RectTransform _nextFriendRewardPanel;
	[SerializeField]
	private Text _nextFriendRewardScoreText;
	[SerializeField]
	private Image _bg;
	[SerializeField]
	private Image _scoreIcon;
	[SerializeField]
	private THButton _collectFriendRewardButton;
	[SerializeField]
	private Color _selfHighlightColor = Color.yellow;

	private Color _originalColor;
	private Friend _friend;
	private bool _collectButtonPressed;


	void Awake() {
		// The prefab's background color is cached here so that every SetUser call can reset it,
		// and a reused row that once showed the local player does not stay highlighted.
		_originalColor = _bg.color;
	}

	public void SetUser(Friend friend, int placement, Transform leaderboard, float FriendRewardUnlockProgress, uint NextFriendRewardScore) {
		_friend = friend;
		_name.text = friend.Name;
		_score.text = THUtils.UnityUtils.ToStringWithThousandSeperator(friend.Score);
		// This writes back into the friend, which keeps a reference to this row's avatar Image.
		friend.Pic = _avatar.GetComponent<Image>();
		friend.Pic.sprite = friend.Avatar;
		_avatar.localScale = Vector3.one;
		_placement.text = placement.ToString() + ".";

		placement++;
		transform.SetParent(leaderboard);
		RectTransform rect = GetComponent<RectTransform>();
		rect.localScale = Vector3.one;
		// Reparenting can leave a nonzero z, so z is set to zero while x and y are kept.
		rect.localPosition = new Vector3(rect.localPosition.x, rect.localPosition.y, 0);
		_bg.color = _originalColor;
		if (friend.IsMe) {
			_bg.color = _selfHighlightColor;
		}

		// The reward counts as ready only at full progress; for example, 0.8 shows the next-reward
		// panel instead of the button.
		SetCollectButtonVisible(friend.IsFriend, FriendRewardUnlockProgress >= 1);
		if (friend.IsFriend) {
			_nextFriendRewardScoreText.text = THUtils.UnityUtils.ToStringWithThousandSeperator(NextFriendRewardScore);
		}

    }

	public void CollectReward() {
		// Nothing here clears the flag, so each row instance collects only once.
		if (_collectButtonPressed) { return; }
		_collectButtonPressed = true;
		StartCoroutine(RunCollectReward());
	}

	IEnumerator RunCollectReward() {
		yield return new WaitForSeconds(0.25f);
		SetCollectButtonVisible(true, false);
		THUtils.Singleton<FacebookHandler>.Instance.CollectFriendReward(_friend);
		yield return null;
	}

	/// <summary>
	/// A non-friend sees only the score; a friend with a reward ready sees only the button;
	/// otherwise the score and the next-reward panel both show.
	/// </summary>
	private void SetCollectButtonVisible(bool IsFriend, bool IsRewardAvailable) {
		_score.gameObject.SetActive(!IsFriend || !IsRewardAvailable);
		_scoreIcon.gameObject.SetActive(!IsFriend || !IsRewardAvailable);
		_collectFriendRewardButton.gameObject.SetActive(IsFriend && IsRewardAvailable);
		_nextFriendRewardPanel.gameObject.SetActive(IsFriend && !IsRewardAvailable);
	}
}
