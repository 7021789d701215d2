/*
 * Fills an item detail panel from an SO_ItemBase: type, name, description and icon for any item, a
 * damage line for weapons, passive effect names for equipped weapons, and a rarity colour on the
 * icon background, panel and title.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WeaponInspector : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_itemType;
    [SerializeField] private TextMeshProUGUI m_itemTitle;
    [SerializeField] private TextMeshProUGUI m_itemDescription;

    [SerializeField] private TextMeshProUGUI m_weaponDamage;
    [SerializeField] private TextMeshProUGUI m_weaponPassives;

    [SerializeField] private Image m_itemIcon;
    [SerializeField] private Image m_itemIconBG;
    [SerializeField] private Image m_backgroundImage;

    [Header("RarityColours")]
    [SerializeField] private Color m_rustyColour;
    [SerializeField] private Color m_commonColour;
    [SerializeField] private Color m_rareColour;
    [SerializeField] private Color m_epicColour;
    [SerializeField] private Color m_legendaryColour;

    public void SetupUI(SO_ItemBase _item)
    {
        // A null or destroyed item returns early, leaving the panel as it was.
        if (!_item)
        {
            return;
        }

        m_itemType.text = _item.GetItemType();
        m_itemTitle.text = _item.GetItemName();
        m_itemDescription.text = _item.GetItemDescription();
        m_itemIcon.sprite = _item.GetItemUISprite();
        // Cleared first so a non-weapon item does not keep the damage and passives of the item
        // shown before it.
        m_weaponDamage.text = "";
        m_weaponPassives.text = "";
        
        if(_item is SO_WeaponBase)
        {
            m_weaponDamage.text = string.Format("Dmg : {0}", ((SO_WeaponBase)_item).GetWeaponDamage());
            // Only SO_EquippedWeaponBase lists passives; other weapons show damage with an empty
            // passive line.
            if(_item is SO_EquippedWeaponBase)
                m_weaponPassives.text = CreatePassivesText((SO_EquippedWeaponBase)_item);
        }

        SetColours(_item.GetItemRarity());
    }

    private string CreatePassivesText(SO_EquippedWeaponBase _weapon)
    {
        string passives = "";
        foreach (SO_AttackEffect passive in _weapon.WeaponEffects)
        {
            // Each name ends in a newline, e.g. effects A and B give "A\nB\n"; no effects give an
            // empty string.
            passives += passive.Name + "\n";
        }
        return passives;
    }

    private void SetColours(ItemRarity _rarity)
    {
        Color newColour;
        switch (_rarity)
        {
            case ItemRarity.RUSTY:
                newColour = m_rustyColour;
                break;
            case ItemRarity.COMMON:
                newColour = m_commonColour;
                break;
            case ItemRarity.RARE:
                newColour = m_rareColour;
                break;
            case ItemRarity.EPIC:
                newColour = m_epicColour;
                break;
            case ItemRarity.LEGENDARY:
                newColour = m_legendaryColour;
                break;
            // An unlisted rarity returns without touching any colour, so the previous item's
            // colours remain.
            default:
                return;
        }
        m_itemIconBG.color = newColour;
        m_backgroundImage.color = newColour;
        m_itemTitle.color = newColour;
    }

}
