namespace _WildCity
{
    // Animator trigger names of the player's deaths (Generic plays "DummyDeath").
    public enum DeathAnims
    {
        Generic,
        Drowning
    }
}
