/*
 * Drives one shared pop-up that shows an item's details over a world object. ActivateUI fills in
 * the texts, icon and rarity colours and records the object as focused. Update then moves the box
 * every frame to the screen point 3 units above that object, and hides it once the object is gone.
 * DeactivateUI hides the box only for the object currently focused, so leaving one item does not
 * close another item's pop-up.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DroppedItemUI : MonoBehaviour
{
    // Singleton
    public static DroppedItemUI Instance;

    [SerializeField]
    private GameObject m_popUpBox;

    [SerializeField]
    private TextMeshProUGUI m_itemType;
    [SerializeField]
    private TextMeshProUGUI m_itemTitle;
    [SerializeField]
    private TextMeshProUGUI m_itemDescription;

    [SerializeField]
    private TextMeshProUGUI m_weaponDamage;
    [SerializeField]
    private TextMeshProUGUI m_weaponPassives;

    [SerializeField]
    private Image m_itemIcon;

    [SerializeField]
    private Image m_itemIconBG;

    [SerializeField]
    private Image m_backgroundImage;

    [Header("RarityColours")]
    [SerializeField]
    private Color m_rustyColour;
    [SerializeField]
    private Color m_commonColour;
    [SerializeField]
    private Color m_rareColour;
    [SerializeField]
    private Color m_epicColour;
    [SerializeField]
    private Color m_legendaryColour;


    private GameObject m_focusedObject;

    void Awake()
    {
        // Every Awake overwrites Instance, so the last one to wake is the pop-up that other
        // scripts reach.
        Instance = this;
    }

    private void Update()
    {
        // if focused object is picked up, disable UI
        if (m_focusedObject == null && m_popUpBox.activeSelf)
        {
            m_popUpBox.SetActive(false);
        }

        // Unity's == treats a destroyed GameObject as null, so a picked-up and destroyed item ends
        // tracking here.
        if (m_focusedObject == null)
        {
            return;
        }
        // Camera.main is looked up each frame, and the world point 3 units above the object is
        // converted to screen pixels for the UI position.
        m_popUpBox.transform.position = Camera.main.WorldToScreenPoint(m_focusedObject.transform.position + new Vector3(0.0f, 3.0f, 0.0f));
    }

    public void ActivateUI(SO_ItemBase _item, GameObject _gameObject)
    {
        m_popUpBox.SetActive(true);
        m_itemType.text = _item.GetItemType();
        m_itemTitle.text = _item.GetItemName();
        m_itemDescription.text = _item.GetItemDescription();
        m_itemIcon.sprite = _item.GetItemUISprite();

        m_focusedObject = _gameObject;

        // Both weapon fields are cleared first, so a non-weapon item shows no damage or passives
        // left over from the previous item.
        m_weaponDamage.text = "";
        m_weaponPassives.text = "";
        if (_item is SO_WeaponBase)
        {
            m_weaponDamage.text = string.Format("Dmg : {0}", (_item as SO_WeaponBase).GetWeaponDamage());
            // Only equipped weapons list passives, while any SO_WeaponBase shows damage, for
            // example "Dmg : 12".
            if (_item is SO_EquippedWeaponBase)
            {
                m_weaponPassives.text = CreatePassivesText(_item as SO_EquippedWeaponBase);
            }
        }

        SetColours(_item.GetItemRarity());

    }

    /// <summary>
    /// Each effect name is followed by a newline, so the text ends with one. An empty effect list
    /// gives an empty string.
    /// </summary>
    private string CreatePassivesText(SO_EquippedWeaponBase _weapon)
    {
        string passivesText = "";
        foreach (SO_AttackEffect effect in _weapon.WeaponEffects)
        {
            passivesText += effect.Name + "\n";
        }
        return passivesText;
    }

    private void SetColours(ItemRarity _rarity)
    {
        // Set background colour
        Color rarityColour = GetRarityColour(_rarity);

        m_itemIconBG.color = rarityColour;
        m_backgroundImage.color = rarityColour;
            
        m_itemTitle.color = rarityColour;
    }

    public void DeactivateUI(GameObject _gameObject)
    {
        // The box is only hidden for the focused object. m_focusedObject stays set afterwards, so
        // Update keeps positioning the hidden box until ActivateUI focuses something else.
        if (_gameObject != Instance.m_focusedObject)
        {
            return;
        }
        m_popUpBox.SetActive(false);
    }

    public Color GetRarityColour(ItemRarity _rarity)
    {
        switch (_rarity)
        {
            case ItemRarity.RUSTY:
                return m_rustyColour;
            case ItemRarity.COMMON:
                return m_commonColour;
            case ItemRarity.RARE:
                return m_rareColour;
            case ItemRarity.EPIC:
                return m_epicColour;
            case ItemRarity.LEGENDARY:
                return m_legendaryColour;
        }
        // Any rarity outside the five handled values throws instead of returning a colour.
        throw new System.ArgumentOutOfRangeException(nameof(_rarity));
    }
}
