/*
 * A pausing patrol enemy that reports its patrol turning points and its movement starts through
 * events carrying itself. It also raises an event when it is disabled. It always reports itself as
 * the kill reason. The base class decides when points are reached and when movement resumes; this
 * class only forwards those calls to subscribers.
 */
using System;

namespace _WildCity.Enemies
{
	public class Aperoller : PausingPatrolEnemy<Aperoller.AperollerParameters>
	{
		/// <summary>
		/// Adds nothing to the base pause duration and pause distance.
		/// </summary>
		public class AperollerParameters : PausingPatrolParameters
		{
			public AperollerParameters(float pauseDuration, int pauseIndex) : base(pauseDuration, pauseIndex)
			{
			}
		}

		public event Action<Aperoller, bool> PointReached;

		public event Action<Aperoller, bool> StartMovement;

		public event Action<Aperoller> Deactivated;

		protected override KillReason PlayerKillReason
		{
			get { return KillReason.Aperoller; }
		}

		protected override void OnPointReached(bool start)
		{
			if (PointReached != null)
			{
				PointReached(this, start);
			}
		}

		protected override void OnStartMovement(bool fromStart)
		{
			if (StartMovement != null)
			{
				StartMovement(this, fromStart);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			if (Deactivated != null)
			{
				Deactivated(this);
			}
		}
	}
}
