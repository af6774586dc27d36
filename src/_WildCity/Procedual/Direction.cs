/*
 * Rotation steps whose values are their angles in degrees, so an int cast gives the angle
 * directly.
 */
namespace _WildCity.Procedual
{
    public enum Direction
    {
        D0 = 0,
        D90 = 90,
        D180 = 180,
        D270 = 270
    }
}
