/*
 * Base parameter set: an Amount range, default 1 to 3, that modules scale by difficulty.
 */
namespace _WildCity.Procedual.Sections.Gameplay
{
	using AdvancedInspector;

	[System.Serializable]
	public class Parameters
	{
		[RangeValue(0, 20)]
		public RangeInt Amount = new RangeInt(1, 3);
	}
}
