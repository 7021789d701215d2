/*
 * Holds the player's stat multipliers as set in the inspector. Damage multipliers are read through
 * properties, while the health and mana multipliers are pushed once to listeners in Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerStats : Singleton<PlayerStats>
{
    [SerializeField] private float m_healthMultiplier = 1f;
    [SerializeField] private float m_manaMultiplier = 1f;
    [SerializeField] private float m_weaponDamageMultiplier = 1f;
    [SerializeField] private float m_magicDamageMultiplier = 1f;

    [HideInInspector] public UnityEvent<float> OnHealthMultiplierChanged = new UnityEvent<float>();
    [HideInInspector] public UnityEvent<float> OnManaMultiplierChanged = new UnityEvent<float>();

    /// <summary>
    /// Read-only from outside; nothing here changes the multipliers after load.
    /// </summary>
    public float WeaponDamageMultiplier { get { return m_weaponDamageMultiplier; } }
    public float MagicDamageMultiplier { get { return m_magicDamageMultiplier; } }

    private void Start()
    {
        // Listeners subscribe in Awake, so by now max health and mana can follow the multipliers.
        OnHealthMultiplierChanged?.Invoke(m_healthMultiplier);
        OnManaMultiplierChanged?.Invoke(m_manaMultiplier);
    }
}
