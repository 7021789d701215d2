/*
 * Combines several HealthComponents into one health value. InitHealthPool sums their max health
 * and subscribes to each, and every change re-sums current health and raises this pool's events.
 */
using UnityEngine;
using UnityEngine.Events;

public class BossHealthPool : HealthComponent
{
    [SerializeField]
    private GameObject m_bossHealthBar;

    [SerializeField]
    private HealthComponent[] m_healthComponents;

    public void InitHealthPool(HealthComponent[] _healthComponents)
    {
        m_healthComponents = _healthComponents;
        m_MaxHealth = 0;
        foreach (var healthComp in m_healthComponents)
        {
            // Parts with 100 and 200 max give a pool of 300; calling this again subscribes the
            // listeners again.
            m_MaxHealth += healthComp.GetMaxHealth();
            healthComp.HealthChanged.AddListener(UpdateHealth);
        }
        m_Health = m_MaxHealth;
        m_bossHealthBar.SetActive(true);
    }

    private void UpdateHealth()
    {
        int newHealth = 0;
        foreach (var healthComp in m_healthComponents)
        {
            newHealth += healthComp.GetHealth();
        }
        m_Health = newHealth;

        HealthChanged?.Invoke();

        if (m_Health <= 0)
        {
            HasDied?.Invoke();
        }
    }

    public float GetHealthPercentage()
    {
        // The float cast avoids integer division: 150 of 300 gives 0.5.
        return (float)m_Health / m_MaxHealth;
    }
}
