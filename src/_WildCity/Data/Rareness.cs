/*
 * Rarity tiers, from Normal up to Exclusive in declared order.
 */
namespace _WildCity.Data
{
    public enum Rareness
    {
        Normal,
        Rare,
        Epic,
        Legendary,
        Exclusive
    }
}
