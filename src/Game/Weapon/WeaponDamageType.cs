namespace Game.Weapon
{
    /// <summary>
    /// The balance's impact type of a weapon: energy hits pass through energy shields, heal
    /// weapons restore the health of allies.
    /// </summary>
    public enum WeaponDamageType
    {
        Physical,
        Energy,
        Heal
    }
}
