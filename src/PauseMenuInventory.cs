/*
 * Drives the pause menu's inventory view, reading everything from PlayerInventory.Instance. Each
 * time the menu is enabled it hides the item inspector, redraws the weapon, thrown weapon and
 * potion slots, and shows the weapon switch button only when a second weapon is equipped. Slot
 * buttons open the inspector on one item, and the ability shop spends a price to unlock an
 * ability, swapping its locked icon and buy button for its input button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuInventory : MonoBehaviour
{
    [SerializeField] private WeaponInspector m_weaponInspector;
    
    [SerializeField] private Image m_weapon1Sprite;
    [SerializeField] private Image m_weapon1SpriteBG;

    [SerializeField] private Image m_weapon2Sprite;
    [SerializeField] private Image m_weapon2SpriteBG;

    [SerializeField] private Image m_thrownWeaponSprite;
    [SerializeField] private Image m_thrownWeaponSpriteBG;

    [SerializeField] private Image m_potionSprite;
    [SerializeField] private Image m_potionSpriteBG;

    [SerializeField] private GameObject[] m_abilityLockedImages;
    [SerializeField] private GameObject[] m_abilityBuyButton; //True if locked
    [SerializeField] private GameObject[] m_abilityInputButton; //True if unlocked
    [SerializeField] private GameObject m_weaponSwitchButton;

    private void OnEnable()
    {
        // Hidden on every open, so an item viewed earlier does not stay up.
        m_weaponInspector.gameObject.SetActive(false);
        SetupIcons();
        m_weaponSwitchButton.SetActive(PlayerInventory.Instance.GetEquippedWeapon2() != null);
    }

    public void SetupIcons()
    {
        SetupIcon(m_weapon1Sprite, m_weapon1SpriteBG, PlayerInventory.Instance.GetEquippedWeapon1());
        SetupIcon(m_weapon2Sprite, m_weapon2SpriteBG, PlayerInventory.Instance.GetEquippedWeapon2());
        SetupIcon(m_thrownWeaponSprite, m_thrownWeaponSpriteBG, PlayerInventory.Instance.GetThrownWeapon1());
        SetupIcon(m_potionSprite, m_potionSpriteBG, PlayerInventory.Instance.GetPotion());
    }
    
    private void SetupIcon(Image _image, Image _spriteBG, SO_ItemBase _item)
    {
        // A missing or destroyed item tests false, and the slot shows no sprite.
        _image.sprite = _item ? _item.GetItemUISprite() : null;
        // With no item the background takes the icon image's own colour instead of a rarity
        // colour.
        _spriteBG.color = _item ? DroppedItemUI.Instance.GetRarityColour(_item.GetItemRarity()) : _image.color;
    }

    public void InspectWeapon(int _slot)
    {
        // Slot inspection places the inspector at local x -230; the item overload uses +230.
        m_weaponInspector.gameObject.transform.LeanSetLocalPosX(-230);
        // Slots 1 to 4 are weapon 1, weapon 2, thrown weapon and potion; an empty slot returns
        // before the inspector is shown, and any other number shows it with its previous contents.
        switch (_slot)
        {
            case 1:
                if (PlayerInventory.Instance.GetEquippedWeapon1() == null) return;
                m_weaponInspector.SetupUI(PlayerInventory.Instance.GetEquippedWeapon1());
                break;
            case 2:
                if (PlayerInventory.Instance.GetEquippedWeapon2() == null) return;
                m_weaponInspector.SetupUI(PlayerInventory.Instance.GetEquippedWeapon2());
                break;
            case 3:
                if (PlayerInventory.Instance.GetThrownWeapon1() == null) return;
                m_weaponInspector.SetupUI(PlayerInventory.Instance.GetThrownWeapon1());
                break;
            case 4:
                if (PlayerInventory.Instance.GetPotion() == null) return;
                m_weaponInspector.SetupUI(PlayerInventory.Instance.GetPotion());
                break;
        }
        m_weaponInspector.gameObject.SetActive(true);

    }

    public void InspectWeapon(SO_ItemBase _item)
    {
        m_weaponInspector.gameObject.transform.LeanSetLocalPosX(230);

        m_weaponInspector.SetupUI(_item);
        m_weaponInspector.gameObject.SetActive(true);
    }

    public void BuyAbility(SO_AbilityUnlock _ability)
    {
        // Fixed price (0, 25) through TrySpendGoldAndSouls; if it fails nothing is unlocked and
        // the buttons stay as they are.
        if (!PlayerInventory.Instance.TrySpendGoldAndSouls(0, 25)) return;

        _ability.PickupItem();

        // The exact item name picks the index flipped in all three arrays: Slide 0, Double Jump 1,
        // Ground Pound 2, Swing 3; any other name unlocks the item but changes no buttons.
        switch (_ability.GetItemName())
        {
            case "Slide":
                m_abilityLockedImages[0].SetActive(false);
                m_abilityBuyButton[0].SetActive(false);
                m_abilityInputButton[0].SetActive(true);
                break;
            case "Double Jump":
                m_abilityLockedImages[1].SetActive(false);
                m_abilityBuyButton[1].SetActive(false);
                m_abilityInputButton[1].SetActive(true);
                break;
            case "Ground Pound":
                m_abilityLockedImages[2].SetActive(false);
                m_abilityBuyButton[2].SetActive(false);
                m_abilityInputButton[2].SetActive(true);
                break;
            case "Swing":
                m_abilityLockedImages[3].SetActive(false);
                m_abilityBuyButton[3].SetActive(false);
                m_abilityInputButton[3].SetActive(true);
                break;
        }
    }

}
