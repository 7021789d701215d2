/*
 * Builds loot. It can create a dropped-item object from the prefab, or pick a random item from the
 * inspector lists, filtered by rarity for primary and magic weapons.
 */
using System.Linq;
using UnityEngine;

public class LootFactory : Singleton<LootFactory>
{
    [SerializeField] private GameObject m_droppedItemPrefab;
    [SerializeField] private SO_EquippedWeaponBase[] m_primaryWeapons;
    [SerializeField] private SO_EquippedWeaponBase[] m_magicWeapons;
    [SerializeField] private SO_ThrownWeaponBase[] m_thrownWeapons;
    [SerializeField] private SO_HealthPotion[] m_potions;

    /// <returns> The new dropped item object holding _item. </returns>
    public GameObject CreateDroppedItem(SO_ItemBase _item)
    {
        GameObject droppedItem = Instantiate(m_droppedItemPrefab);
        // GetComponentInChildren also checks the root, so DroppedItem may sit on the prefab root
        // or on a child.
        droppedItem.GetComponentInChildren<DroppedItem>().SetItem(_item);
        return droppedItem;
    }

    /// <summary>
    /// Weapons are copied so a dropped weapon can be changed without touching the asset.
    /// </summary>
    public SO_EquippedWeaponBase GetPrimaryWeapon(ItemRarity _rarity)
    {
        // Needs at least one listed weapon of _rarity; an empty filtered array leaves GetRandom no
        // index to pick.
        return Instantiate(m_primaryWeapons.Where(w => w.GetItemRarity() == _rarity).ToArray().GetRandom());
    }

    public SO_EquippedWeaponBase GetMagicWeapon(ItemRarity _rarity)
    {
        return Instantiate(m_magicWeapons.Where(w => w.GetItemRarity() == _rarity).ToArray().GetRandom());
    }

    public SO_ThrownWeaponBase GetThrownWeapon()
    {
        // Thrown weapons and potions are returned as the assets themselves, not as copies.
        return m_thrownWeapons.GetRandom();
    }

    public SO_HealthPotion GetPotion()
    {
        return m_potions.GetRandom();
    }
}
