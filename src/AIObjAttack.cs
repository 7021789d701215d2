/*
 * Runs an attack that relies on a separate beam object. While the enemy is grounded, in range,
 * facing the player and off cooldown, it stops the enemy, faces the player and starts the attack
 * length. Once the length is over, EndModuleImpl restarts the cooldown and fires OnExitModule a
 * single time. CanEnd also waits until the beam object is inactive.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary> 
/// Attack State for enemies that use objects in their attacks
/// </summary>
public class AIObjAttack : EnemyAIModule
{
    [SerializeField] protected string m_AnimationName = "ObjAttack";
    [Header("Attack")]
    [SerializeField] private float m_AttackRange;

    [SerializeField] private CooldownTimer m_AttackLength = new CooldownTimer();
    [SerializeField] private CooldownTimer m_AttackCooldown = new CooldownTimer();

    [Header("Object")]
    [SerializeField] private GameObject m_beamObj;
    [SerializeField] private UnityEvent OnExitModule;

    private AITargetFinderModule m_targetFinder;
    private bool m_hasEnded = false;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_targetFinder = (AITargetFinderModule)a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder");
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider.UpdateWithVelocity(Vector2.zero);
        m_CharacterController.SetLastGoodDirection(m_targetFinder.m_directionToPlayerNormalised);

        m_ControlledCollider?.UpdateContextInfo();
        m_AttackLength.SetLastUse();
        // Re-arms the single-run guard in EndModuleImpl for this attack.
        m_hasEnded = false;
    }

    protected override void EndModuleImpl()
    {
        // Runs once per attack: when its length is over, or when the state manager ends it first.
        if (m_hasEnded) { return; }
        m_hasEnded = true;

        m_ControlledCollider?.UpdateContextInfo();
        m_AttackCooldown.SetLastUse();
        OnExitModule?.Invoke();
    }
    public override void FixedUpdateModule()
    {
        // Holds the enemy still on each physics step, including while it waits for the beam to
        // switch off after the length is over.
        m_ControlledCollider.UpdateWithVelocity(Vector2.zero);

        if (m_AttackLength.IsComplete)
        {
            EndModuleImpl();
        }
    }

        public override bool CanEnd()
    {
        return m_AttackLength.IsComplete && !m_beamObj.activeSelf;
    }
    public override bool IsApplicable()
    {
        // There is no grounded toggle here, so the enemy must be grounded to start this attack.
        return m_AttackCooldown.IsComplete && 
            m_ControlledCollider.IsGrounded() &&
            m_targetFinder.m_distanceToPlayer < m_AttackRange &&
            m_targetFinder.m_isFacingPlayer;
    }

    public override string GetSpriteState()
    {
        return m_AnimationName;
    }
}
