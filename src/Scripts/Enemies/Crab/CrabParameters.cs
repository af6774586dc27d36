namespace _WildCity.Enemies.Crab
{
	/// <summary>
	/// A crab's patrol (GMCrabs): how long it waits at each end and how many tiles it walks from its start.
	/// </summary>
	public class CrabParameters : PausingPatrolParameters
	{
		public CrabParameters(float pauseDuration, int pauseIndex) : base(pauseDuration, pauseIndex)
		{
		}
	}
}
