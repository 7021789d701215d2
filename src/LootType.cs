/// <summary>
/// Loot categories, one per item getter in LootFactory.
/// </summary>
public enum LootType
{
    PRIMARYWEAPON,
    MAGICWEAPON,
    THROWNWEAPON,
    POTION
}
