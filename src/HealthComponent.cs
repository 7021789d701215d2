/*
 * Tracks health for a character and raises events for damage, for any change in health, and for
 * death. Damage can be a flat amount or a percent of max health. Healing is clamped to the max,
 * and the max can be rescaled from the value it had at Awake.
 */
using UnityEngine;
using UnityEngine.Events;
public abstract class HealthComponent : MonoBehaviour
{
    [SerializeField] protected int m_Health;
    [SerializeField] protected int m_MaxHealth;

    private int m_baseMaxHealth;

    public UnityEvent HasDied;
    [HideInInspector] public UnityEvent DamageTaken;
    [HideInInspector] public UnityEvent HealthChanged;

    protected virtual void Awake()
    {
        m_Health = m_MaxHealth;
        m_baseMaxHealth = m_MaxHealth;
    }

    public virtual void TakeDamage(int _amount)
    {
        // Once health is zero or below, every call returns here, so HasDied fires only on the hit
        // that takes health to zero or below.
        if (IsDead || _amount == 0)
        {
            return;
        }

        m_Health -= _amount;
        DamageTaken?.Invoke();
        HealthChanged?.Invoke();
        if (m_Health <= 0) { HasDied?.Invoke(); }
    }

    public virtual void TakeDamagePercent(int _amount)
    {
        if (IsDead || _amount == 0)
        {
            return;
        }

        // The damage is rounded up, so any positive percent costs at least 1: 2% of 120 is 2.4,
        // which is taken as 3.
        m_Health -= (int)Mathf.Ceil(m_MaxHealth * (_amount / 100f));
        DamageTaken?.Invoke();
        HealthChanged?.Invoke();
        if (m_Health <= 0) { HasDied?.Invoke(); }
    }

    public virtual void Heal(int _amount)
    {
        if (IsDead || _amount == 0)
        {
            return;
        }

        m_Health += _amount;
        m_Health = Mathf.Clamp(m_Health, 0, m_MaxHealth);
        HealthChanged?.Invoke();
    }

    public void UpdateMaxHealth(float _healthMultiplier)
    {
        // The max is scaled from the Awake value, so multipliers don't compound. The result is
        // truncated and current health is left unchanged: 1.25 × 100 gives 125.
        m_MaxHealth = (int)(_healthMultiplier * m_baseMaxHealth);
        HealthChanged?.Invoke();
    }

    public bool IsDead { get { return m_Health <= 0; } }
    public int GetHealth() { return m_Health; }
    public int GetMaxHealth() { return m_MaxHealth; }
}
