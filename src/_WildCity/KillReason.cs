/*
 * What killed the player. Enemies pass one to Player.Die, and Other is EnemyBase's serialized
 * default.
 */
namespace _WildCity
{
    public enum KillReason
    {
        Camera,
        Water,
        TurtleTimed,
        Aligator,
        Sewer,
        TimedSewer,
        WaterOutOfMap,
        Aperoller,
        Banana,
        Camel,
        Car,
        Elephant,
        Gorilla,
        Ostrich,
        Rino,
        Zebra,
        Snake,
        Other
    }
}
