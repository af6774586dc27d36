/*
 * Orientation of a section. GMHorizontalHorde maps Right to Horizontal for its horde rows.
 */
namespace _WildCity.Procedual
{
    public enum SectionDirection
    {
        Left,
        Right,
        Horizontal
    }
}
