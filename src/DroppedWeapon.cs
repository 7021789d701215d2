/*
 * A weapon lying in the world that the player can inspect and pick up. Entering or leaving its
 * trigger shows or hides the shared item pop-up. Pressing either attack button while inside the
 * trigger picks it up. If both weapon slots are full, the choice goes to a weapon-select menu.
 * Otherwise, the weapon it replaced becomes this dropped weapon, or the object is destroyed when
 * nothing was replaced.
 */
using UnityEngine;

public class DroppedWeapon : DroppedItem
{
    // WEAPON VARIANT
    [SerializeField]
    private SO_EquippedWeaponBase m_weaponVariant;

    private PlayerInput m_playerInput;

    private void Start()
    {
        m_playerInput = FindObjectOfType<PlayerInput>();

        // This pushes the inspector-assigned variant into m_item. A null variant leaves both
        // fields unchanged.
        SetDroppedWeapon(m_weaponVariant);
    }

    public void SetDroppedWeapon(SO_EquippedWeaponBase _weapon)
    {
        if (_weapon == null)
        {
            return;
        }

        m_weaponVariant = _weapon;
        m_item = _weapon;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.gameObject.CompareTag("Player")) { return; }
        ActivateUI();
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.gameObject.CompareTag("Player")) { return; }
        DeactivateUI();
    }

    private void OnTriggerStay(Collider other)
    {
        if (!other.gameObject.CompareTag("Player")) { return; }

        // m_WasJustPressed is read every physics step while the player stays inside, so a single
        // press is the trigger for pickup.
        if (m_playerInput.GetButton("Attack1").m_WasJustPressed ||
            m_playerInput.GetButton("Attack2").m_WasJustPressed)
        {
            PickupItem();
        }
    }

    private void DropWeapon(SO_EquippedWeaponBase _replacedWeapon)
    {
        if (_replacedWeapon == null)
        {
            Destroy(gameObject);
            return;
        }
        // The swapped-out weapon reuses this object instead of spawning a new one.
        SetDroppedWeapon(_replacedWeapon);
    }

    public void PickupItem()
    {
        if (!PlayerInventory.Instance.IsPrimaryWeaponSlotFree() && !PlayerInventory.Instance.IsSecondaryWeaponSlotFree())
        {
            SurvivalGameManager.Instance.SetupWeaponSelectMenu(this);
            return;
        }
        // The returned weapon is cast to SO_EquippedWeaponBase. A null result destroys this
        // object, and a non-null one replaces its contents.
        DropWeapon((SO_EquippedWeaponBase)GetItem().PickupItem());
    }
}
