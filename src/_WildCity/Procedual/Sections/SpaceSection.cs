/*
 * Empty spacer section whose length is given to its constructor.
 */
using ProceduralToolkit;
using _WildCity.Map;
using _WildCity.Procedual.Sections.Gameplay;

namespace _WildCity.Procedual.Sections
{
    [CodeOnly]
    public class SpaceSection : Section
    {
        private int _length;

        public SpaceSection(int length)
        {
            this._length = length;
        }

        public override int Length
        {
            // Zero or negative falls back to 10 rows, e.g. new SpaceSection(0) is 10 long.
            get { return _length > 0 ? _length : 10; }
        }

        protected internal override void OnCreateSection() { }
    }
}
