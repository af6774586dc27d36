/*
 * Crab pause settings, passed unchanged to the pausing patrol base.
 */
namespace _WildCity.Enemies.Crab
{
	public class CrabParameters : PausingPatrolParameters
	{
		public CrabParameters(float pauseDuration, int pauseIndex) : base(pauseDuration, pauseIndex)
		{
		}
	}
}
