namespace _WildCity.Data
{
    // The rarities of the GSRarityConfig rows; the config tables name them as strings.
    public enum Rareness
    {
        Normal,
        Rare,
        Epic,
        Legendary,
        Exclusive
    }
}
