using UnityEngine;

/// <summary>
/// Base for the weapon modules a WeaponSlot equips. The slot's input starts them; while active they
/// get the sprite's animation events.
/// </summary>
public abstract class WeaponModuleBase : GroundedControllerAbilityModule
{
    [SerializeField] protected LayerMask m_attackLayerMask;
    [SerializeField] private float m_autoAimReach = 3f;

    protected SO_EquippedWeaponBase m_weaponVariant;
    protected SpriteAnimator m_spriteAnimator;
    protected float m_speedMultiplier = 1f;
    protected float m_CurrentAttackDirection;

    public void InitWeaponModule(CharacterControllerBase a_CharacterController, SO_EquippedWeaponBase _weapon)
    {
        InitModule(a_CharacterController);
        m_weaponVariant = _weapon;
        m_spriteAnimator = a_CharacterController.GetComponentInChildren<SpriteAnimator>();
        m_spriteAnimator.AnimationEvent.AddListener(ReceiveAnimationEvent);
        InitWeapon();
    }

    public abstract void InitWeapon();

    protected abstract void Attack();

    protected virtual void HandleAnimationEvent(string message)
    {
    }

    private void ReceiveAnimationEvent(string _message)
    {
        if (m_IsActive)
        {
            HandleAnimationEvent(_message);
        }
    }

    private void OnDestroy()
    {
        // A replaced weapon stops listening; if it went mid-attack, that attack ends and the manager,
        // whose current module is now gone, picks the next one.
        if (m_spriteAnimator != null)
        {
            m_spriteAnimator.AnimationEvent.RemoveListener(ReceiveAnimationEvent);
        }
        if (m_IsActive)
        {
            EndModule();
        }
    }

    /// <summary>
    /// Turns the attack toward the nearest enemy within m_autoAimReach; with none there the
    /// direction stays.
    /// </summary>
    protected void AutoChangeDirection()
    {
        float nearest = m_autoAimReach;
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            Vector3 toEnemy = enemy.transform.position - m_CharacterController.transform.position;
            if (toEnemy.magnitude <= nearest)
            {
                nearest = toEnemy.magnitude;
                m_CurrentAttackDirection = toEnemy.x > 0 ? 1 : -1;
            }
        }
    }

    protected void SetAnimatorSpeed()
    {
        m_spriteAnimator.GetComponent<Animator>().speed = m_speedMultiplier;
    }

    protected void ResetAnimatorSpeed()
    {
        m_spriteAnimator.GetComponent<Animator>().speed = 1;
    }
}
