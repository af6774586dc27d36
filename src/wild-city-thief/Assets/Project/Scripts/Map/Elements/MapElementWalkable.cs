namespace _WildCity.Map
{
    /// <summary>
    /// Plain ground (street, sidewalk, a bridge or a stepping stone over water).
    /// </summary>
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
