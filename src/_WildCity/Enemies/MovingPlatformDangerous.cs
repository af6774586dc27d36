/*
 * A moving platform that kills a player who stays on it too long. FixedUpdate accumulates riding
 * time and sets the dangerous animator flag after _startAnimAfter seconds. At _timeToKill it kills
 * the player, then destroys itself after a two-second countdown. Leaving resets the timer and the
 * warning through PlayerOnMeChanged.
 */
using AdvancedInspector;
using THUtils;
using UnityEngine;

namespace _WildCity.Enemies
{
	public class MovingPlatformDangerous : MovingPlatform
	{
		[SerializeField]
		private string _dangerousAnimTrigger;
		
		
		[SerializeField]
		private string _killAnimTrigger;

		[SerializeField]
		private Animator _animator;
		
		[SerializeField]
		private AudioClip _killSound;

		private bool _animStarted;
		private float _playerOnMeTime;
		private float _killActive;
		private float _timeToKill;
		private float _startAnimAfter;

		[SerializeField]
		[Group("Easy")]
		private float _timeToKillEasy = 3;

		[SerializeField]
		[Group("Easy")]
		private float _startAnimAfterEasy = 2;
		
		[SerializeField]
		[Group("Hard")]
		private float _timeToKillHard = 3f;

		[SerializeField]
		[Group("Hard")]
		private float _startAnimAfterHard = 2;
		
		
		[SerializeField]
		private AnimationCurve _difficultyCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));

		private void Awake()
		{
			// Both thresholds are interpolated between the easy and hard values by
			// DifficultyManager using the curve, once per instance.
			_timeToKill = DifficultyManager.GetValue(_timeToKillEasy, _timeToKillHard, _difficultyCurve);
			_startAnimAfter = DifficultyManager.GetValue(_startAnimAfterEasy, _startAnimAfterHard, _difficultyCurve);
			
		}
              
		protected override void OnDisable()
		{
			base.OnDisable();
			
			_playerOnMe = false;
			_playerOnMeTime = 0;
			// Clears both animator flags and fires "reset", so a re-enabled instance starts idle.
			_animator.SetBool(_dangerousAnimTrigger, false);
			_animator.SetBool(_killAnimTrigger, false);
			_animator.SetTrigger("reset");
			_animStarted = false;
			_killActive = 0;
		}

		protected override void FixedUpdate()
		{
			base.FixedUpdate();


			// The riding timer only runs while no kill countdown is active.
			if (_killActive <= 0)
			{
				if (_playerOnMe)
				{
					_playerOnMeTime += Time.deltaTime;
				}
				else if (_playerOnMeTime > 0)
				{
					_playerOnMeTime -= Time.deltaTime;
					_animator.SetBool(_dangerousAnimTrigger, false);
				}

				// The warning flag is set once per boarding, and PlayerOnMeChanged clears it when
				// the player leaves.
				if (_playerOnMeTime >= _startAnimAfter && !_animStarted)
				{
					_animStarted = true;
					_animator.SetBool(_dangerousAnimTrigger, true);
				}

				
				if (_playerOnMeTime >= _timeToKill)
				{
					_playerOnMeTime = 0;
					_animator.SetBool(_killAnimTrigger, true);
					AudioManager.Instance.PlayEffect(_killSound);
					Debug.Log("kill");
					// Starts the two-second countdown, after which the kill animation flag is
					// cleared and the platform is destroyed.
					_killActive = 2f;
					_animator.SetBool(_dangerousAnimTrigger, false);

					Player.Instance.Die(KillReason.Other, _playerDeathAnimTrigger);
				}
			}
			else
			{
				_killActive -= Time.deltaTime;
				if (_killActive <= 0)
				{
					_animator.SetBool(_killAnimTrigger, false);
					SetDestroyed();
				}
			}
		}

		protected override void PlayerOnMeChanged()
		{
			base.PlayerOnMeChanged();
			
			if(!_playerOnMe)
			{
				_playerOnMeTime = 0;
				_animator.SetBool(_dangerousAnimTrigger, false);
				_animStarted = false;
			}
		}
	}
}
