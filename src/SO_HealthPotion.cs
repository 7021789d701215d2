/*
 * Picking it up adds one potion to the inventory; returning null uses up the dropped item.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "HealthPotion", menuName = "ScriptableObjects/Loot/HealthPotion", order = 1)]
public class SO_HealthPotion : SO_ItemBase
{
    public override SO_ItemBase PickupItem()
    {
        PlayerInventory.Instance.ModifyHealthPotionsAmount(1);
        return null;
    }
}
