using System;

namespace _WildCity.Enemies
{
	/// <summary>
	/// The ball two monkeys roll to each other across the street (GMAperoller): it waits at the monkey it starts from,
	/// rolls to the other one, waits and rolls back. The monkeys' animations follow its events.
	/// </summary>
	public class Aperoller : PausingPatrolEnemy<Aperoller.AperollerParameters>
	{
		public class AperollerParameters : PausingPatrolParameters
		{
			public AperollerParameters(float pauseDuration, int pauseIndex) : base(pauseDuration, pauseIndex)
			{
			}
		}

		/// <summary>
		/// The ball stopped at an end of its path (true: the end it was spawned at).
		/// </summary>
		public event Action<Aperoller, bool> PointReached;

		/// <summary>
		/// The ball is pushed off from an end of its path (true: from the end it was spawned at).
		/// </summary>
		public event Action<Aperoller, bool> StartMovement;

		/// <summary>
		/// The ball went back to the pool.
		/// </summary>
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
