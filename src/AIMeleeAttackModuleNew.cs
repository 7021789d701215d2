/*
 * Runs a stationary melee attack. Once the cooldown, ground, range and facing checks pass, it
 * stops the enemy, turns it toward the player and starts the attack length. Damage is dealt only
 * when the animation sends an Attack event; that event tests a mirrored sphere and hits every
 * Player collider inside it. The enemy is held at zero velocity on each physics step. When the
 * attack length finishes, EndModuleImpl restarts the cooldown and CanEnd lets the state manager
 * move on.
 */
using UnityEngine;

/// <summary> 
/// Attack State for melee attacks
/// </summary>
public class AIMeleeAttackModuleNew : EnemyAIModule
{
    [SerializeField] protected string m_AnimationName = "MeleeAttack";
    [SerializeField] private float m_AttackRange;

    [Header("State")]
    [SerializeField] private bool m_requireGrounded = true;
    [SerializeField] private bool m_requireFacing = true;
    [SerializeField] private CooldownTimer m_AttackLength = new CooldownTimer();
    [SerializeField] private CooldownTimer m_AttackCooldown = new CooldownTimer();

    [Header("Attack")]
    [SerializeField] private AttackEffects m_AttackEffects;
    [SerializeField] private float m_AttackSphereRadius;
    [SerializeField] private Vector3 m_AttackSpherePosOffset = Vector3.zero;
    [SerializeField] private LayerMask m_AttackLayerMask;

    private AITargetFinderModule m_targetFinder;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_targetFinder = (AITargetFinderModule)a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder");

        // Scaled and floored once at init, as in the other attack modules. For example, 12 with a
        // 1.25 multiplier gives 15.
        m_AttackEffects.m_damage = Mathf.FloorToInt(m_AttackEffects.m_damage * (Singleton<EnemyScaling>.Instance?.GetDamageMultipler() ?? 1f));
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider.UpdateWithVelocity(Vector2.zero);
        // Facing comes from the target finder once at start and is not updated during the attack.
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

        if (m_AttackLength.IsComplete)
        {
            // Called on every physics step after completion until the manager ends the module, so
            // the cooldown is measured from the last of these calls.
            EndModuleImpl();
        }
    }

    public override bool CanEnd()
    {
        return m_AttackLength.IsComplete;
    }

    public override bool IsApplicable()
    {
        if (m_AttackCooldown.IsComplete == false) { return false; }

        // Passes when grounded, or at any height when m_requireGrounded is off.
        if ((m_ControlledCollider.IsGrounded() || !m_requireGrounded) == false) { return false; }

        // The range is exclusive: with a range of 3, a distance of exactly 3 fails.
        if (m_targetFinder.m_distanceToPlayer >= m_AttackRange) { return false; }

        // With m_requireFacing off, an enemy facing away can still start the attack.
        return m_targetFinder.m_isFacingPlayer || !m_requireFacing;
    }

    public override string GetSpriteState()
    {
        return m_AnimationName;
    }

    private void TryAttack()
    {
        m_ControlledCollider.SetVelocity(Vector2.zero);

        Vector3 attackPos = m_AttackSpherePosOffset;
        // The side follows the sign of the last velocity's x. An x of 0 counts as left, which
        // flips the offset.
        attackPos.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? attackPos.x : -attackPos.x;

        Collider[] hits = Physics.OverlapSphere(m_CharacterController.transform.position + attackPos, m_AttackSphereRadius, m_AttackLayerMask, QueryTriggerInteraction.Ignore);
        foreach (Collider hit in hits)
        {
            Player player;
            // There is no once-per-attack guard, so each Attack event can hit the player again.
            if (hit.TryGetComponent(out player))
            {
                player.ReceiveAttack(m_AttackEffects);
            }
        }
    }

    protected override void HandleAnimationEvent(string _message)
    {
        if (_message == "Attack")
        {
            TryAttack();
        }
    }
    private void OnDrawGizmosSelected()
    {
        if (Application.isPlaying == false) { return; }

        Vector3 attackPos = m_AttackSpherePosOffset;
        attackPos.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? attackPos.x : -attackPos.x;
        Gizmos.DrawWireSphere(m_CharacterController.transform.position + attackPos, m_AttackSphereRadius);
    }
}
