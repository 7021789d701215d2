/*
 * Keeps the in-game HUD in step with the player, the inventory and the round. Awake finds the
 * Player, PlayerInventory and SurvivalGameManager in the scene, draws health, mana, gold and souls
 * once, then subscribes one handler per change event so each element redraws only when its source
 * reports a change. The elapsed time is instead polled every physics step. Start hands the throw
 * cooldown timer to the cooldown fill.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDManager : MonoBehaviour
{
    [SerializeField] private Image m_healthBarFill;
    [SerializeField] private TextMeshProUGUI m_healthText;

    [SerializeField] private Image m_manaBarFill;
    [SerializeField] private TextMeshProUGUI m_manaText;

    [SerializeField] private TextMeshProUGUI m_goldText;
    [SerializeField] private TextMeshProUGUI m_soulsText;
    [SerializeField] private TextMeshProUGUI m_roundText;
    [SerializeField] private TextMeshProUGUI m_timeText;
    [SerializeField] private TextMeshProUGUI m_healthPotsText;

    [SerializeField] private Image m_weaponSlot1;
    [SerializeField] private Image m_weaponSlot1BG;

    [SerializeField] private Image m_weaponSlot2;
    [SerializeField] private Image m_weaponSlot2BG;

    [SerializeField] private Image m_abilitySlot1;
    [SerializeField] private Image m_abilitySlot1BG;

    [SerializeField] private UICooldownImageFill m_thrownCooldownUI;

    private Player m_player;
    private PlayerInventory m_inventory;
    private SurvivalGameManager m_survivalGameManager;

    private void Awake()
    {
        m_player = FindObjectOfType<Player>();
        m_inventory = FindObjectOfType<PlayerInventory>();
        m_survivalGameManager = FindObjectOfType<SurvivalGameManager>();

        // SetupUI must follow the three lookups, since every subscription and initial draw
        // dereferences them.
        SetupUI();
    }

    private void Start()
    {
        // Runs in Start, after every scene object's Awake, so any setup the ThrowModule does in
        // Awake has already happened.
        m_thrownCooldownUI.SetCooldownTimer(FindObjectOfType<ThrowModule>().GetCooldownTimer());
    }

    private void FixedUpdate()
    {
        // m_time is read as seconds and shown as minutes and seconds, e.g. 125.7 becomes 02:05;
        // the format has no hours field, so an hour or more shows only the minutes past the hour.
        m_timeText.text = TimeSpan.FromSeconds(m_survivalGameManager.m_time).ToString(@"mm\:ss");
    }

    private void SetupHealthManaUI()
    {
        m_player.HealthChanged.AddListener(UpdateHealthUI);
        m_player.ManaChanged.AddListener(UpdateManaUI);

        // Drawn once here because the listeners fire only on later changes.
        UpdateHealthUI();
        UpdateManaUI();
    }

    private void SetupUI()
    {
        SetupHealthManaUI();

        UpdateGoldUI();
        UpdateSoulsUI();

        m_inventory.SoulsValueChanged.AddListener(UpdateSoulsUI);
        m_inventory.GoldValueChanged.AddListener(UpdateGoldUI);
        m_inventory.Weapon1Changed.AddListener(UpdateWeaponSlot1);
        m_inventory.Weapon2Changed.AddListener(UpdateWeaponSlot2);
        m_inventory.Ability1Changed.AddListener(UpdateAbilitySlot1);
        m_inventory.HealthPotionsAmountChanged.AddListener(UpdateHealthPotsUI);
        // The round text gets no initial draw; it keeps its scene value until the first
        // RoundChanged.
        m_survivalGameManager.RoundChanged.AddListener(UpdateRoundUI);
    }

    private void UpdateRoundUI(int _round, RoundType _roundType)
    {
        m_roundText.text = _round.ToString();
    }

    private void UpdateHealthUI()
    {
        float currentHealth = m_player.GetHealth();
        float maxHealth = m_player.GetMaxHealth();

        // E.g. 75 of 100 shows "75/100" and fills the bar to 0.75.
        m_healthText.text = string.Format("{0}/{1}", currentHealth, maxHealth);
        m_healthBarFill.fillAmount = currentHealth / maxHealth;
    }

    private void UpdateManaUI()
    {
        float currentMana = m_player.GetMana();
        float maxMana = m_player.GetMaxMana();

        m_manaText.text = string.Format("{0}/{1}", currentMana, maxMana);
        m_manaBarFill.fillAmount = currentMana / maxMana;
    }

    private void UpdateWeaponSlot1(SO_WeaponBase _newWeapon)
    {
        m_weaponSlot1.sprite = _newWeapon.GetItemUISprite();
        // The slot background takes the rarity colour from the shared DroppedItemUI instance.
        m_weaponSlot1BG.color = DroppedItemUI.Instance.GetRarityColour(_newWeapon.GetItemRarity());

    }
    
    private void UpdateWeaponSlot2(SO_WeaponBase _newWeapon)
    {
        m_weaponSlot2.sprite = _newWeapon.GetItemUISprite();
        m_weaponSlot2BG.color = DroppedItemUI.Instance.GetRarityColour(_newWeapon.GetItemRarity());
    }

    private void UpdateAbilitySlot1(SO_ThrownWeaponBase _newAbility)
    {
        m_abilitySlot1.sprite = _newAbility.GetItemUISprite();
        m_abilitySlot1BG.color = DroppedItemUI.Instance.GetRarityColour(_newAbility.GetItemRarity());
    }

    private void UpdateGoldUI()
    {
        m_goldText.text = m_inventory.Gold.ToString();
    }
    private void UpdateSoulsUI()
    {
        m_soulsText.text = m_inventory.Souls.ToString();
    }

    private void UpdateHealthPotsUI()
    {
        // E.g. 3 potions shows "x3".
        m_healthPotsText.text = string.Format("x{0}", m_inventory.HealthPotions);

    }
}
