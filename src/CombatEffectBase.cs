/*
 * Base for per-effect modules attached under a Character. Awake subscribes to the character's
 * effect and clear events, and Start calls the subclass's InitModule. The handlers forward only
 * the events whose effect matches m_effectEnum to ApplyAttackEffects or ClearAttackEffects.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class CombatEffectBase : MonoBehaviour
{
    protected WeaponEffects m_effectEnum;
    protected Character m_character;
    [HideInInspector] public UnityEvent<bool> m_onEffectChangeStatus;

    private void Awake()
    {
        try
        {
            m_character = GetComponentInParent<Character>();
            m_character.OnAttackEffectReceived.AddListener(HandleAttackEffects);
            m_character.OnClearAttackEffectReceived.AddListener(HandleClearAttackEffects);
        }
        catch
        {
            Debug.LogWarning($"No character or enemy attached to game object {transform.root.gameObject}");
        }
    }

    private void Start()
    {
        InitModule();
    }

    private void HandleAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker)
    {
        // m_effectEnum is assigned in each subclass's InitModule, which runs in Start, so this
        // filter depends on Start having run.
        if (_attackEffect.BaseEffect != m_effectEnum) return;

        ApplyAttackEffects(_attackEffect, _attackDamage, _attacker);
    }

    private void HandleClearAttackEffects(WeaponEffects _attackEffect)
    {
        if (_attackEffect != m_effectEnum) return;

        ClearAttackEffects();
    }

    protected abstract void ApplyAttackEffects(AttackEffect _attackEffect, int _attackDamage, GameObject _attacker);
    /// <summary>
    /// This is empty by default, so modules with no lasting state can ignore clear requests.
    /// </summary>
    protected virtual void ClearAttackEffects() { }
    protected abstract void InitModule();
}
