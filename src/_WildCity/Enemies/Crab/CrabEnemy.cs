/*
 * A pausing patrol enemy that drives a walk bool on its animator. The bool is off at init and when
 * a patrol point is reached, and on when movement starts. Nothing is set while the animator or the
 * parameter name is unassigned.
 */
using UnityEngine;

namespace _WildCity.Enemies.Crab
{
	public class CrabEnemy : PausingPatrolEnemy<CrabParameters>
	{
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private string _walkAnimBool;

		protected override void Init(int distanceToMove)
		{
			base.Init(distanceToMove);
			SetWalking(false);
		}

		protected override void OnPointReached(bool start)
		{
			SetWalking(false);
		}

		protected override void OnStartMovement(bool fromStart)
		{
			SetWalking(true);
		}

		private void SetWalking(bool walking)
		{
			if (_animator != null && !string.IsNullOrEmpty(_walkAnimBool))
			{
				_animator.SetBool(_walkAnimBool, walking);
			}
		}
	}
}
