/*
 * Edge at which a distance call fires; MapElement activates at Top and deactivates at Bottom.
 */
namespace _WildCity.Map
{
    public enum Edge
    {
        Top,
        Bottom
    }
}
