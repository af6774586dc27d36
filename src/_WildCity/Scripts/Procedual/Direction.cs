namespace _WildCity.Procedual
{
    // A rotation in degrees (cast to int).
    public enum Direction
    {
        D0 = 0,
        D90 = 90,
        D180 = 180,
        D270 = 270
    }
}
