using UnityEngine;

public class Shop : MonoBehaviour
{
    [SerializeField] private GameObject m_shopUI;

    public void Show()
    {
        m_shopUI.SetActive(true);
    }

    public void Hide()
    {
        m_shopUI.SetActive(false);
    }

    public void BuyItem(SO_ItemBase _item)
    {
        (int gold, int souls) = _item.GetItemCost();
        if (!PlayerInventory.Instance.TrySpendGoldAndSouls(gold, souls)) return;

        // Weapons are copied, as LootFactory hands them out; the replaced item lies at the player's feet.
        SO_ItemBase replacedItem = (_item is SO_EquippedWeaponBase ? Instantiate(_item) : _item).PickupItem();
        if (replacedItem != null)
            Singleton<LootFactory>.Instance.CreateDroppedItem(replacedItem).transform.position = PlayerInventory.Instance.transform.position;
    }
}
