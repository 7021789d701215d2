/// <summary>
/// Ordered from worst to best: costs scale with (int)rarity.
/// </summary>
public enum ItemRarity
{
    RUSTY,
    COMMON,
    RARE,
    EPIC,
    LEGENDARY
}
