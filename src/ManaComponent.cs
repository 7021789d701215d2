/*
 * Tracks mana, which starts full, is spent and restored in whole units, and raises ManaChanged
 * when it changes. The max follows the mana multiplier from PlayerStats.
 */
using UnityEngine;
using UnityEngine.Events;
public class ManaComponent : MonoBehaviour
{
    [SerializeField] protected int m_Mana;
    [SerializeField] protected int m_MaxMana;
    [SerializeField] protected int m_BaseMaxMana;

    [HideInInspector] public UnityEvent ManaChanged;

    protected virtual void Awake()
    {
        m_Mana = m_MaxMana;
        // PlayerStats.Instance must already exist when this Awake runs.
        PlayerStats.Instance.OnManaMultiplierChanged.AddListener(UpdateMaxMana);
    }

    private void UpdateMaxMana(float _manaMulti)
    {
        // The max is computed from m_BaseMaxMana, not the current max, so changes don't compound:
        // 40 × 1.5 gives 60. Current mana is brought within the new max only on the next AddMana.
        m_MaxMana = (int)(m_BaseMaxMana * _manaMulti);
    }

    public virtual void UseMana(int _amount)
    {
        if (Empty || _amount == 0)
        {
            return;
        }

        m_Mana -= _amount;
        ManaChanged?.Invoke();
    }

    public virtual void AddMana(int _amount)
    {
        if (_amount == 0)
        {
            return;
        }

        m_Mana += _amount;
        m_Mana = Mathf.Clamp(m_Mana, 0, m_MaxMana);
        ManaChanged?.Invoke();
    }

    public bool Empty { get { return m_Mana <= 0; } }
    public float GetMana() { return m_Mana; }
    public float GetMaxMana() { return m_MaxMana; }
}
