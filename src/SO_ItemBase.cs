using UnityEngine;

public abstract class SO_ItemBase : ScriptableObject
{
    [SerializeField] protected string m_itemName;
    [SerializeField] private string m_itemDescription;
    [SerializeField] private Sprite m_itemUISprite;
    [SerializeField] private ItemRarity m_itemRarity;
    [SerializeField] private int m_goldCost;
    [SerializeField] private int m_soulsCost;

    public string GetItemName()
    {
        return m_itemName;
    }

    public string GetItemDescription()
    {
        return m_itemDescription;
    }

    public Sprite GetItemUISprite()
    {
        return m_itemUISprite;
    }

    public ItemRarity GetItemRarity()
    {
        return m_itemRarity;
    }

    public virtual string GetItemType()
    {
        return "Item";
    }

    /// <returns> (gold, souls) </returns>
    public virtual (int, int) GetItemCost()
    {
        return (m_goldCost, m_soulsCost);
    }

    /// <summary>
    /// Puts the item into the player's inventory.
    /// </summary>
    /// <returns> The item it replaced, or null. </returns>
    public abstract SO_ItemBase PickupItem();
}
