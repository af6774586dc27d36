/*
 * Shows the player's life count and animates changes. After the shared static Delay, a tween
 * counts the shown number from the old value to the new one, the text gets a punch-scale and the
 * optional animator is triggered. OnEnable waits for the inventory to load before it initialises
 * and subscribes to LifeAmountChanged.
 */
using DG.Tweening;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class LifeDisplay : MonoBehaviour
{
	[SerializeField]
	private Animator _animator;
	/// <summary>
	/// Static, so it is shared by all instances; each animated change resets it to 0.1 after
	/// scheduling, so a larger value set before a change delays only that change.
	/// </summary>
	public static float Delay = 0.1f;

	private int _lastLifesCount;
	private Tweener _doPunchScale;
	private Text _text;
	private bool _init;

	public void OnDisable()
	{
		PlayerInventory.Loaded -= OnEnable;
		PlayerInventory.LifeAmountChanged -= OnLifesAmountChanged;
	}

	public void OnEnable()
	{
		PlayerInventory.Loaded -= OnEnable;

		if (PlayerInventory.HasLoaded)
		{
			Init();
			UpdateLifes();

			PlayerInventory.LifeAmountChanged -= OnLifesAmountChanged;
			PlayerInventory.LifeAmountChanged += OnLifesAmountChanged;
		}
		else
		{
			PlayerInventory.Loaded += OnEnable;
		}
	}

	private void Init()
	{
		if (_init)
		{
			return;
		}

		_init = true;
		_text = GetComponent<Text>();
		_lastLifesCount = PlayerInventory.Lifes;
	}

	private void OnLifesAmountChanged()
	{
		UpdateLifes();
	}

	private void UpdateLifes()
	{
		// Positive when lives were lost. Example: last 5 and now 3 give 2; the tween runs
		// difference from 2 to 0, so the text counts 3+2=5 down to 3.
		var difference = _lastLifesCount - PlayerInventory.Lifes;

		if (_doPunchScale != null && !_doPunchScale.IsComplete())
		{
			_doPunchScale.Complete();
		}
		_text.transform.localScale = Vector3.one;

		if (difference > 0)
		{
			_lastLifesCount = PlayerInventory.Lifes;
			this.DelayExec(Delay, () =>
			{
				DOTween.To(() => difference, x =>
				{
					difference = x;
					_text.text = (PlayerInventory.Lifes + difference).ToString();
				}, 0, 0.75f);
				_doPunchScale = _text.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), 1.0f, 3, 0f).OnComplete(() =>
				{
					_text.transform.localScale = Vector3.one;
				});
				if (_animator != null)
				{
					_animator.SetTrigger("animate");
				}
			});
			Delay = 0.1f;
		}
		else if (difference < 0)
		{
			difference *= -1;
			_lastLifesCount = PlayerInventory.Lifes;
			this.DelayExec(Delay, () =>
			{
				DOTween.To(() => difference, x =>
				{
					difference = x;
					_text.text = (PlayerInventory.Lifes - difference).ToString();
				}, 0, 1.5f);
				_doPunchScale = _text.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), 1.0f, 3, 0f).OnComplete(() =>
				{
					_text.transform.localScale = Vector3.one;
				});
				if (_animator != null)
				{
					_animator.SetTrigger("animate");
				}
			});
			Delay = 0.1f;
		}
		else // on start
		{
			_text.text = PlayerInventory.Lifes.ToString();
		}
	}
}
