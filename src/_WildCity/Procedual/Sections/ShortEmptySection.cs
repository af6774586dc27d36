/*
 * Single-row section with no content of its own and nothing done when created.
 */
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    public class ShortEmptySection : Section
    {
		public override int Length
		{
			get { return 1; }
		}

	    protected internal override void OnCreateSection() {}
    }
}
