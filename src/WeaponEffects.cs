/// <summary>
/// Nine named effect kinds, numbered from zero in listed order.
/// </summary>
public enum WeaponEffects
{
    BLEED,
    BURN,
    COLD,
    ELECTROCUTE,
    FREEZE,
    LIFESTEAL,
    POISON,
    SLOW,
    STUN
}
