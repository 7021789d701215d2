/*
 * Holds the player's gold, souls, potions and equipped items behind a static Instance set in
 * Awake. The currency and potion properties raise a change event on every write. Equipping an item
 * raises that slot's event and plays the equip sound. Start announces the serialized starting
 * items and the potion count once, so listeners can draw their first state.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerInventory : MonoBehaviour
{
    public static PlayerInventory Instance;

    private int m_gold = 500;
    private int m_souls = 0;
    private int m_healthPotions = 3;

    [SerializeField] private SO_EquippedWeaponBase m_equipSlot1;
    [SerializeField] private SO_EquippedWeaponBase m_equipSlot2;
    [SerializeField] private SO_ThrownWeaponBase m_abilitySlot1;
    [SerializeField] private SO_HealthPotion m_potionSlot;

    [SerializeField] private SO_SoundEffect m_equipSFX;

    [HideInInspector] public UnityEvent GoldValueChanged;
    [HideInInspector] public UnityEvent SoulsValueChanged;
    [HideInInspector] public UnityEvent<int> SoulsCollected;
    [HideInInspector] public UnityEvent HealthPotionsAmountChanged;

    [HideInInspector] public UnityEvent<SO_EquippedWeaponBase> Weapon1Changed;
    [HideInInspector] public UnityEvent<SO_EquippedWeaponBase> Weapon2Changed;
    [HideInInspector] public UnityEvent<SO_ThrownWeaponBase> Ability1Changed;

    public int Gold
    {
        get { return m_gold; }
        private set
        {
            m_gold = value;
            GoldValueChanged?.Invoke();
        }
    }

    public int Souls
    {
        get { return m_souls; }
        private set
        {
            m_souls = value;
            SoulsValueChanged?.Invoke();
        }
    }
    public int HealthPotions
    {
        get { return m_healthPotions; }
        private set
        {
            m_healthPotions = value;
            HealthPotionsAmountChanged?.Invoke();
        }
    }

    /// <summary>
    /// This rises with every soul gained and is never lowered by spending, so it is the lifetime
    /// count sent to the leaderboard rather than the balance.
    /// </summary>
    public int TotalSoulsCollected { get; private set; } = 0;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        if (m_equipSlot1 != null)
            Weapon1Changed?.Invoke(m_equipSlot1);
        if (m_equipSlot2 != null)
            Weapon2Changed?.Invoke(m_equipSlot2);
        if (m_abilitySlot1)
            Ability1Changed?.Invoke(m_abilitySlot1);

        HealthPotionsAmountChanged?.Invoke();
    }

    public void AddGold(int _gold)
    {
        // Negative amounts are ignored rather than subtracted, and spending goes through
        // TrySpendGoldAndSouls instead.
        if (_gold < 0)
            return;

        Gold += _gold;
    }
    public void AddSouls(int _souls)
    {
        if (_souls < 0)
            return;

        Souls += _souls;
        TotalSoulsCollected += _souls;
        SoulsCollected?.Invoke(_souls);
    }

    /// <summary>
    /// Unlike the adders, this accepts negative amounts, so it serves both to grant potions and to
    /// use them.
    /// </summary>
    public void ModifyHealthPotionsAmount(int _amount)
    {
        HealthPotions += _amount;
    }

    public bool TrySpendGoldAndSouls(int _gold = 0, int _souls = 0)
    {
        // Both balances are checked before either one changes, so no partial charge happens: with
        // 500 gold and 3 souls, asking for 200 gold and 5 souls returns false and deducts nothing.
        if (Gold - _gold < 0 || Souls - _souls < 0)
            return false;

        Gold -= _gold;
        Souls -= _souls;
        return true;
    }

    public bool IsPrimaryWeaponSlotFree()
    {
        return m_equipSlot1 is null;
    }

    public bool IsSecondaryWeaponSlotFree()
    {
        return m_equipSlot2 is null;
    }

    public void SwitchPrimaryWeapons()
    {
        if (m_equipSlot1 == null)
            return;

        // The slot 1 weapon is held aside because the next call overwrites it. If slot 2 is empty,
        // slot 1 ends up empty. Each call raises its slot's event and plays the equip sound, so a
        // swap plays the sound twice.
        SO_EquippedWeaponBase tempWeapon = m_equipSlot1;
        PickupWeapon(m_equipSlot2, 1);
        PickupWeapon(tempWeapon, 2);
    }

    /// <summary>
    /// Weapon is swapped out for dropped one.
    /// </summary>
    /// <returns> The SO of the previous weapon that was equipped. </returns>
    public SO_EquippedWeaponBase PickupWeapon(SO_EquippedWeaponBase _weapon, int _slot)
    {
        SO_EquippedWeaponBase storeWeapon;
        switch (_slot)
        {
            case 1:
                storeWeapon = m_equipSlot1;
                m_equipSlot1 = _weapon;
                Weapon1Changed?.Invoke(m_equipSlot1);
                break;
            case 2:
                storeWeapon = m_equipSlot2;
                m_equipSlot2 = _weapon;
                Weapon2Changed?.Invoke(m_equipSlot2);
                break;
            default:
                // Any slot other than 1 or 2 throws before any slot changes or the sound plays.
                throw new System.NotImplementedException();
        }

        m_equipSFX.PlayIgnoringListenerPause();
        return storeWeapon;
    }

    public SO_ThrownWeaponBase PickupAbility(SO_ThrownWeaponBase _thrownItem)
    {
        // The previous ability, which may be null, is handed back to the caller.
        SO_ThrownWeaponBase storeItem = m_abilitySlot1;
        m_abilitySlot1 = _thrownItem;

        Ability1Changed?.Invoke(m_abilitySlot1);
        m_equipSFX.PlayIgnoringListenerPause();
        return storeItem;
    }

    public SO_EquippedWeaponBase GetEquippedWeapon1()
    {
        return m_equipSlot1;
    }
    public SO_EquippedWeaponBase GetEquippedWeapon2()
    {
        return m_equipSlot2;
    }
    public SO_ThrownWeaponBase GetThrownWeapon1()
    {
        return m_abilitySlot1;
    }
    public SO_HealthPotion GetPotion()
    {
        return m_potionSlot;
    }
}
