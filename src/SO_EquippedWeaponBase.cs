/*
 * The base for equippable weapon assets. It holds the ability prefab, damage type and mana cost,
 * scales damage by player stats, raises cost by rarity, and sends pickups to a weapon slot.
 */
using UnityEngine;

public class SO_EquippedWeaponBase : SO_WeaponBase
{
    [SerializeField]
    private AbilitySlot m_baseAbilityPrefab;
    [SerializeField]
    private WeaponDamageType m_damageType;
    [SerializeField]
    private int m_manaCost;

    public override string GetItemType()
    {
        return "Primary Weapon";
    }

    public AbilitySlot GetWeaponAbilityObject()
    {
        return m_baseAbilityPrefab;
    }

    public int GetManaCost()
    {
        return m_manaCost;
    }

    public override SO_ItemBase PickupItem()
    {
        // A pickup goes to slot 1 while the primary slot is free, otherwise to slot 2.
        if (!PlayerInventory.Instance.IsPrimaryWeaponSlotFree())
            return PlayerInventory.Instance.PickupWeapon(this, 2);
        else
            return PlayerInventory.Instance.PickupWeapon(this, 1);
    }

    public override int GetWeaponDamage()
    {
        // Any type other than STANDARD uses the magic multiplier. The int cast truncates, so base
        // 10 × 1.25 gives 12.
        if (m_damageType == WeaponDamageType.STANDARD)
            return (int)(base.GetWeaponDamage() * Singleton<PlayerStats>.Instance.WeaponDamageMultiplier);
        else
            return (int)(base.GetWeaponDamage() * Singleton<PlayerStats>.Instance.MagicDamageMultiplier);
    }

    public override (int, int) GetItemCost()
    {
        // Each step of rarity's enum value adds 25%: value 2 gives ×1.5, turning a cost of (100,
        // 40) into (150, 60).
        float costMultiplier = 1 + ((int)GetItemRarity() * 0.25f);
        return (Mathf.RoundToInt(base.GetItemCost().Item1 * costMultiplier), Mathf.RoundToInt(base.GetItemCost().Item2 * costMultiplier));
    }

    enum WeaponDamageType
    {
        STANDARD,
        MAGIC
    }
}
