/*
 * Biome kinds plus a flags enum whose bits are 1 shifted by each biome's value, so City is 1, Park
 * 2, Zoo 4 and Skyscrapers 8.
 */
using System;

namespace _WildCity.Procedual.GraphicsSections
{
	public enum BiomeType
	{
		City,
		Park,
		Zoo,
		Skyscrapers
	}

	[Flags]
	public enum BiomeTypeFlags
	{
		None = 0,
		City = 1 << (int)BiomeType.City,
		Park = 1 << (int)BiomeType.Park,
		Zoo = 1 << (int)BiomeType.Zoo,
		Skyscrapers = 1 << (int)BiomeType.Skyscrapers
	}
}
