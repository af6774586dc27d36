/*
 * Random-length section with no members of its own, marked only with the CodeOnly attribute.
 */
using AdvancedInspector;
using UnityEngine;
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.GameplayModules;
using _WildCity.Procedual.GraphicsSections;

namespace _WildCity.Procedual.Sections
{
	[CodeOnly]
	public class ChillSection : RandomLengthSection
	{

	}
}
