/*
 * Drives an enemy's charge attack. When the enemy is in range, facing the player and off cooldown,
 * the charge fixes a direction at start. Each physics step then moves the enemy along that
 * direction, with the speed shaped by a curve over the attack length. The target finder module
 * supplies the distance, facing and direction. The StartHitFrames and StopHitFrames animation
 * events open and close the window in which TryAttack tests for a hit, and the player can be
 * damaged only once per charge. When the attack length finishes, the cooldown restarts and CanEnd
 * lets the module end.
 */
using UnityEngine;

/// <summary> 
/// Attack State for charge attacks
/// </summary>
public class AIChargeAttackModule : EnemyAIModule
{
    [Header("Attack")]
    [SerializeField] private AttackEffects m_attackEffects;
    [SerializeField] private float m_AttackRange;
    [SerializeField] private float m_AttackSphereRadius;
    [SerializeField] private Vector3 m_AttackSpherePosOffset = Vector3.zero;
    [SerializeField] private LayerMask m_AttackLayerMask;
    [SerializeField] private float m_ChargeSpeed;
    [SerializeField] private AnimationCurve m_moveSpeedCurve;
    /// <summary>
    /// Measures the charge itself. StartModuleImpl restarts it, its completion fraction feeds the
    /// speed curve, and its completion lets CanEnd return true.
    /// </summary>
    [SerializeField] private CooldownTimer m_AttackLength = new CooldownTimer();
    [SerializeField] private float m_attackCooldownMin = 1f;
    [SerializeField] private float m_attackCooldownMax = 10f;

    [Header("Movement")]
    [SerializeField] private bool m_requireGrounded = true;

    /// <summary>
    /// Grounded enemies only ever write x here, so y stays 0 and their charge is horizontal.
    /// </summary>
    private Vector2 m_direction = Vector2.zero;
    private bool m_hitFramesOn = false;
    /// <summary>
    /// Allows one hit per charge and is cleared at each start.
    /// </summary>
    private bool m_hasDamagedPlayer = false;

    private CooldownTimer m_AttackCooldown = new CooldownTimer();
    private AITargetFinderModule m_targetFinder;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_targetFinder = (AITargetFinderModule)a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder");

        // Scaled once at init and floored. For example, 7 damage with a 1.5 multiplier gives 10.5,
        // which is stored as 10. Without an EnemyScaling instance the factor is 1.
        m_attackEffects.m_damage = Mathf.FloorToInt(m_attackEffects.m_damage * (Singleton<EnemyScaling>.Instance?.GetDamageMultipler() ?? 1f));
    }

    protected override void StartModuleImpl()
    {
        m_hitFramesOn = false;
        m_hasDamagedPlayer = false;

        m_ControlledCollider?.UpdateContextInfo();
        m_AttackLength.SetLastUse();

        if (m_CharacterController is EnemyAIGrounded)
        {
            // Only the sign of x is kept, so a direction of (0.3, 0.9) becomes (1, 0). An x of
            // exactly 0 counts as left.
            m_direction.x = m_targetFinder.m_directionToPlayerNormalised.x > 0 ? 1 : -1;
        }
        else
        {
            m_direction = m_targetFinder.m_directionToPlayerNormalised;
        }

        m_ControlledCollider.SetVelocity(Vector2.zero);

        // A new random wait between the min and max is drawn for each charge, 1 to 10 with the
        // defaults.
        m_AttackCooldown.SetCooldown(Random.Range(m_attackCooldownMin, m_attackCooldownMax));
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_AttackCooldown.SetLastUse();
    }

    public override void FixedUpdateModule()
    {
        m_CharacterController.SetLastGoodDirection(m_direction);
        TryAttack();
        Charge();

        // Restarted on every physics step once the charge is over, and again in EndModuleImpl, so
        // the cooldown counts from the last of these calls.
        if (m_AttackLength.IsComplete)
        {
            m_AttackCooldown.SetLastUse();
        }
    }

    private void Charge()
    {
        // Example: direction (1, 0), a curve value of 0.5 at the current completion and a charge
        // speed of 8 give a velocity of (4, 0).
        var velocity = m_direction * m_moveSpeedCurve.Evaluate(m_AttackLength.PercentageComplete) * m_ChargeSpeed;
        if (m_CharacterController is EnemyAIGrounded)
        {
            (m_CharacterController as EnemyAIGrounded).UpdatedMovement(velocity);
        }
        else
        {
            m_CharacterController.DefaultUpdateMovement(velocity);
        }
    }

    public override bool CanEnd()
    {
        return m_AttackLength.IsComplete;
    }

    public override bool IsApplicable()
    {
        // All four checks must hold. The range test is strict, so a player exactly at
        // m_AttackRange is not charged.
        return (m_ControlledCollider.IsGrounded() || !m_requireGrounded) &&
               m_AttackCooldown.IsComplete &&
               m_targetFinder.m_distanceToPlayer < m_AttackRange &&
               m_targetFinder.m_isFacingPlayer;
    }

    public override string GetSpriteState()
    {
        return "ChargeAttack";
    }

    private void TryAttack()
    {
        if (m_hitFramesOn == false) { return; }
        // The flag is only checked here, so every Player collider found in the same query receives
        // the attack before the flag takes effect.
        if (m_hasDamagedPlayer) { return; }

        Vector3 attackPos = m_AttackSpherePosOffset;
        // Mirrors the offset to the side the enemy last moved. An offset of (1.5, 0.5, 0) while
        // moving left becomes (-1.5, 0.5, 0).
        attackPos.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? attackPos.x : -attackPos.x;

        Collider[] hits = Physics.OverlapSphere(m_CharacterController.transform.position + attackPos, m_AttackSphereRadius, m_AttackLayerMask, QueryTriggerInteraction.Ignore);
        foreach (Collider hit in hits)
        {
            Player player;
            if (hit.TryGetComponent(out player) == false)
            {
                continue;
            }

            player.ReceiveAttack(m_attackEffects);
            m_hasDamagedPlayer = true;
        }
    }

    protected override void HandleAnimationEvent(string _message)
    {
        if (_message == "StartHitFrames")
        {
            m_hitFramesOn = true;
        }
        if (_message == "StopHitFrames")
        {
            m_hitFramesOn = false;
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (Application.isPlaying == false) { return; }

        // Draws only in play mode, mirroring the offset the same way TryAttack does so the gizmo
        // matches the hit sphere.
        Vector3 attackPos = m_AttackSpherePosOffset;
        attackPos.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? attackPos.x : -attackPos.x;
        Gizmos.DrawWireSphere(m_CharacterController.transform.position + attackPos, m_AttackSphereRadius);
    }
}
