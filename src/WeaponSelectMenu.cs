/*
 * A menu for choosing which equipped slot a newly found weapon goes into. SetupUI must run first
 * with the dropped item; it fills the three weapon inspectors. While the menu is active, Update
 * advances the input buttons itself. On Attack1 or Attack2 it picks the weapon into slot 1 or 2,
 * hides the menu and calls PlayPause.
 */
using UnityEngine;

public class WeaponSelectMenu : MonoBehaviour
{
    [SerializeField] private WeaponInspector m_newWeaponUI;
    [SerializeField] private WeaponInspector m_equippedWeapon1UI;
    [SerializeField] private WeaponInspector m_equippedWeapon2UI;

    private DroppedItem m_newWeapon;
    private PlayerInput m_playerInput;
    private void Awake()
    {
        m_playerInput = FindObjectOfType<PlayerInput>(); 
    }
    public void SetupUI(DroppedItem _newWeaponItem)
    {
        m_newWeapon = _newWeaponItem;
        m_newWeaponUI.SetupUI(_newWeaponItem.GetItem());
        m_equippedWeapon1UI.SetupUI(PlayerInventory.Instance.GetEquippedWeapon1());
        m_equippedWeapon2UI.SetupUI(PlayerInventory.Instance.GetEquippedWeapon2());
    }

    private void Update()
    {
        UpdateInput();
        // Attack1 is checked first, so pressing both buttons in one frame chooses slot 1.
        if (m_playerInput.GetButton("Attack1").m_WasJustPressed)
        {
            m_newWeapon.PickupWeaponToSlot(1);
            gameObject.SetActive(false);
            SurvivalGameManager.Instance.PlayPause();
        }
        else if (m_playerInput.GetButton("Attack2").m_WasJustPressed)
        {
            m_newWeapon.PickupWeaponToSlot(2);
            gameObject.SetActive(false);
            SurvivalGameManager.Instance.PlayPause();
        }
    }
    private void UpdateInput()
    {
        // Each button gets both Update and FixedUpdate here every frame, so this component
        // refreshes m_WasJustPressed while the menu is open.
        m_playerInput.GetButton("Interact").Update();
        m_playerInput.GetButton("Interact").FixedUpdate();

        m_playerInput.GetButton("Attack1").Update();
        m_playerInput.GetButton("Attack1").FixedUpdate();

        m_playerInput.GetButton("Attack2").Update();
        m_playerInput.GetButton("Attack2").FixedUpdate();
    }
}
