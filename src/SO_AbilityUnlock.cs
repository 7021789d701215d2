/*
 * An item that, when picked up, applies its unlock list to the scene's AbilityModuleManager and is
 * used up.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AbilityUnlock", menuName = "ScriptableObjects/Loot/AbilityUnlock", order = 1)]
public class SO_AbilityUnlock : SO_ItemBase
{
    [SerializeField] private AbilityUnlockList m_abilityUnlockList;

    public override SO_ItemBase PickupItem()
    {
        FindObjectOfType<AbilityModuleManager>().ApplyAbilityUnlockList(m_abilityUnlockList);
        return null;
    }
}
