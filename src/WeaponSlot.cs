/*
 * Keeps one weapon in a character's abilities: when the inventory reports a change for this slot,
 * the old weapon module is replaced with a new one. InitModule must run first, since it subscribes
 * to the change and stores the controller.
 */
using UnityEngine;

public class WeaponSlot : AbilityModule
{
    [SerializeField] private int m_slotNumber;
    private WeaponModuleBase m_equippedWeaponModule;

    public override void InitModule(CharacterControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);
        // A slot number other than 1 or 2 subscribes to nothing, so that slot never equips a
        // weapon.
        if (m_slotNumber == 1) PlayerInventory.Instance.Weapon1Changed.AddListener(EquipWeapon);
        if (m_slotNumber == 2) PlayerInventory.Instance.Weapon2Changed.AddListener(EquipWeapon);
    }

    public AbilityModule GetEquippedModule()
    {
        return m_equippedWeaponModule;
    }

    private void EquipWeapon(SO_EquippedWeaponBase _weapon)
    {
        // The previous weapon is destroyed before the new one is created, so the slot holds only
        // one weapon.
        if (m_equippedWeaponModule) Destroy(m_equippedWeaponModule.gameObject);
        m_equippedWeaponModule = Instantiate((WeaponModuleBase)_weapon.GetWeaponAbilityObject().m_AbilityModulePrefab, transform);
        m_equippedWeaponModule?.InitWeaponModule(m_CharacterControllerBase, _weapon);
        // The new weapon gets this slot's input string, so it answers the same input.
        m_equippedWeaponModule?.SetInputString(m_InputString);
    }
}
