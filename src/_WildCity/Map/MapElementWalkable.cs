/*
 * A map tile that is always walkable and overrides ActivatesInView to false.
 */
namespace _WildCity.Map
{
    public class MapElementWalkable : MapElement
    {
        public override bool IsWalkable
        {
            get { return true; }
        }

        protected override bool ActivatesInView
        {
            get { return false; }
        }
    }
}
