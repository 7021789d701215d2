using UnityEngine;

/// <summary>
/// An item lying in the level. The player picks it up by pressing Interact inside its trigger.
/// </summary>
public class DroppedItem : MonoBehaviour
{
    [SerializeField]
    protected SO_ItemBase m_item;

    private PlayerInput m_playerInput;

    private void Awake()
    {
        m_playerInput = FindObjectOfType<PlayerInput>();
    }

    public SO_ItemBase GetItem()
    {
        return m_item;
    }

    public void SetItem(SO_ItemBase _item)
    {
        m_item = _item;
    }

    public void ActivateUI()
    {
        DroppedItemUI.Instance.ActivateUI(m_item, gameObject);
    }

    public void DeactivateUI()
    {
        DroppedItemUI.Instance.DeactivateUI(gameObject);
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

        if (m_playerInput.GetButton("Interact").m_WasJustPressed)
        {
            PickupItem();
        }
    }

    /// <summary>
    /// An equipped weapon with both slots full lets the player choose the slot in the weapon select
    /// menu. Anything else goes straight into the inventory.
    /// </summary>
    public void PickupItem()
    {
        if (m_item is SO_EquippedWeaponBase && !PlayerInventory.Instance.IsPrimaryWeaponSlotFree() && !PlayerInventory.Instance.IsSecondaryWeaponSlotFree())
        {
            SurvivalGameManager.Instance.SetupWeaponSelectMenu(this);
            return;
        }
        DropItem(m_item.PickupItem());
    }

    public void PickupWeaponToSlot(int _slot)
    {
        DropItem(PlayerInventory.Instance.PickupWeapon((SO_EquippedWeaponBase)m_item, _slot));
    }

    /// <summary>
    /// The replaced item lies here in place of the picked up one. With none, the object goes.
    /// </summary>
    private void DropItem(SO_ItemBase _replacedItem)
    {
        if (_replacedItem == null)
        {
            Destroy(gameObject);
            return;
        }
        m_item = _replacedItem;
    }
}
