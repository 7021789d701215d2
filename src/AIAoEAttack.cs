/*
 * Gives an enemy a stationary area attack. It becomes applicable when the cooldown is over, the
 * player is close enough and, where required, the enemy is grounded and facing them. Starting the
 * attack stops the collider, turns the character toward the player and starts the attack-length
 * timer, and each fixed tick keeps velocity at zero. Damage is dealt only when the animation sends
 * an "Attack" event, which sweeps a capsule between two offsets mirrored to the facing side.
 * Ending the attack starts the cooldown that IsApplicable waits on.
 */
using UnityEngine;

/**
 * Used for a strong back swing with a light forwards swing to cover larger area
 */
public class AIAoEAttack : EnemyAIModule
{
    [Header("State")]
    [SerializeField] private bool m_requireGrounded = true;
    [SerializeField] private bool m_requireFacing = true;
    /// <summary>
    /// The distance to the player must be strictly below this value for IsApplicable to pass, so a
    /// range of zero never allows the attack.
    /// </summary>
    [SerializeField] private float m_AttackRange;

    [Header("Attack")]
    [SerializeField] private AttackEffects m_AttackEffects;
    /// <summary>
    /// Started when the module starts. CanEnd reports its completion, so it sets how long the enemy
    /// stands still.
    /// </summary>
    [SerializeField] private CooldownTimer m_AttackLength = new();
    /// <summary>
    /// Started when the module ends. IsApplicable refuses the attack until it completes.
    /// </summary>
    [SerializeField] private CooldownTimer m_AttackCooldown = new();
    [SerializeField] private float m_AttackAreaRadius;
    /// <summary>
    /// Capsule end offsets are authored for a character facing +x. TryAttack and the gizmo negate
    /// their x when the facing direction's x is not positive.
    /// </summary>
    [SerializeField] private Vector3 m_AttackSpherePos1Offset;
    [SerializeField] private Vector3 m_AttackSpherePos2Offset;
    [SerializeField] private LayerMask m_AttackLayerMask;
    [SerializeField] protected string m_AnimationName = "AoEAttack";
    
    private AITargetFinderModule m_targetFinder;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);
        // Distance, facing and direction to the player are all read from this shared module, which
        // is looked up by name.
        m_targetFinder = a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder") as AITargetFinderModule;

        // Damage is scaled once here and floored. For example, 10 damage with a multiplier of 1.25
        // gives 12. The field itself is overwritten, so each call scales the current value again.
        m_AttackEffects.m_damage = Mathf.FloorToInt(m_AttackEffects.m_damage * EnemyScaling.Instance.GetDamageMultipler());
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider.UpdateWithVelocity(Vector2.zero);
        // Turns the character toward the player at the start of the swing.
        m_CharacterController.SetLastGoodDirection(m_targetFinder.m_directionToPlayerNormalised);

        m_ControlledCollider?.UpdateContextInfo();
        m_AttackLength.SetLastUse();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_AttackCooldown.SetLastUse();
    }

    public override void FixedUpdateModule()
    {
        m_ControlledCollider.UpdateWithVelocity(Vector2.zero);

        // Once the attack length has elapsed, the cooldown start is also triggered from here.
        // CanEnd reports the same condition.
        if (m_AttackLength.IsComplete)
            EndModuleImpl();
    }

    public override bool CanEnd()
    {
        return m_AttackLength.IsComplete;
    }

    public override bool IsApplicable()
    {
        if (!m_AttackCooldown.IsComplete)
            return false;

        // Passes when the enemy is grounded or when grounding is not required.
        if (!(m_ControlledCollider.IsGrounded() || !m_requireGrounded))
            return false;

        if (m_targetFinder.m_distanceToPlayer >= m_AttackRange)
            return false;

        return m_targetFinder.m_isFacingPlayer || !m_requireFacing;
    }

    public override string GetSpriteState()
    {
        return m_AnimationName;
    }

    private void TryAttack()
    {
        m_ControlledCollider.SetVelocity(Vector2.zero);

        Vector3 pos1Offset = m_AttackSpherePos1Offset;
        Vector3 pos2Offset = m_AttackSpherePos2Offset;
        // A facing x of exactly zero counts as left. For example, an offset x of 1.5 becomes -1.5.
        pos1Offset.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? pos1Offset.x : -pos1Offset.x;
        pos2Offset.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? pos2Offset.x : -pos2Offset.x;

        // QueryTriggerInteraction.Collide means trigger colliders on the mask are returned as
        // well.
        Collider[] hitColliders = Physics.OverlapCapsule(
            m_CharacterController.transform.position + pos1Offset,
            m_CharacterController.transform.position + pos2Offset,
            m_AttackAreaRadius,
            m_AttackLayerMask,
            QueryTriggerInteraction.Collide);

        // A player with several colliders inside the capsule receives the attack once for each
        // collider.
        foreach (Collider c in hitColliders)
        {
            // if we can hit it, hit it
            if (c.TryGetComponent<Player>(out var other))
            {
                // do damage to the player
                other.ReceiveAttack(m_AttackEffects);
            }
        }
    }

    protected override void HandleAnimationEvent(string _message)
    {
        // Damage timing comes from the animation clip. The hit lands on the frame that raises
        // "Attack", not when the module starts.
        if (_message == "Attack")
            TryAttack();
    }

    private void OnDrawGizmosSelected()
    {
        // The two capsule end spheres are only drawn in play mode, where the controller's facing
        // is available.
        if (!Application.isPlaying)
            return;

        Vector3 pos1Offset = m_AttackSpherePos1Offset;
        Vector3 pos2Offset = m_AttackSpherePos2Offset;
        pos1Offset.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? pos1Offset.x : -pos1Offset.x;
        pos2Offset.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? pos2Offset.x : -pos2Offset.x;

        Gizmos.DrawWireSphere(m_CharacterController.transform.position + pos1Offset, m_AttackAreaRadius);
        Gizmos.DrawWireSphere(m_CharacterController.transform.position + pos2Offset, m_AttackAreaRadius);
    }
}
