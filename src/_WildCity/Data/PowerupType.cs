namespace _WildCity.Data
{
    // The GSPowerupConfig rows, in their order (saved as numbers; names are looked up in the tables and name the
    // Resources/Powerup/<Name>Powerup assets).
    public enum PowerupType
    {
        /// <summary>
        /// Dash is 0. Each member's number has to keep matching its config row.
        /// </summary>
        Dash,
        RescueRing,
        Shield,
        Invincibility,
        CoinMagnet,
        BirdCall,
        PowerShot,
        SlowMotion,
        HordeCall
    }
}
