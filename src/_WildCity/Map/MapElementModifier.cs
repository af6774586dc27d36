/*
 * An enum of map element modifiers whose single member is BlockDirection.
 */
namespace _WildCity.Map
{
    public enum MapElementModifier
    {
        BlockDirection
    }
}
