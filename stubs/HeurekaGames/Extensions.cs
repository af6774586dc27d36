// Stand-in for HeurekaGames.Extensions (the Heureka Games asset is not here): Remap, a linear map without clamping.
namespace HeurekaGames
{
    public static class Extensions
    {
        // value's place between from1 and to1, carried to the same place between from2 and to2.
        public static float Remap(float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }
    }
}
