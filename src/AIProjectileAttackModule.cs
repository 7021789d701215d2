/*
 * Fires projectiles at the player from within a distance band. The attack may start only when off
 * cooldown, grounded if required, facing the player and between the minimum and maximum range. At
 * start the enemy stops and faces the player. Each Attack animation event then spawns one
 * projectile on the side the enemy last moved, carrying the scaled attack effects. The attack
 * length decides when the module can end, and ending restarts the cooldown.
 */
using UnityEngine;

/// <summary> 
/// Attack State for ranged attacks that fire projectiles
/// </summary>
public class AIProjectileAttackModule : EnemyAIModule
{
    [SerializeField] protected string m_AnimationName = "RangedAttack";
    [SerializeField] private float m_AttackRange;
    /// <summary>
    /// The lower bound of the distance band is inclusive, while m_AttackRange is exclusive.
    /// </summary>
    [SerializeField] private float m_AttackRangeMin;

    [Header("Attack")]
    [SerializeField] private bool m_requireGrounded = true;
    [SerializeField] private CooldownTimer m_AttackLength = new CooldownTimer();
    [SerializeField] private CooldownTimer m_AttackCooldown = new CooldownTimer();

    [Header("Projectile")]
    [SerializeField] private AttackEffects m_attackEffects;
    [SerializeField] private Vector3 m_projectileSpawnOffset;
    [SerializeField] private GameObject m_projectilePrefab;

    private AITargetFinderModule m_targetFinder;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_targetFinder = (AITargetFinderModule)a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder");
        m_attackEffects.m_damage = Mathf.FloorToInt(m_attackEffects.m_damage * (Singleton<EnemyScaling>.Instance?.GetDamageMultipler() ?? 1f));
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider.UpdateWithVelocity(Vector2.zero);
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

        if ((m_ControlledCollider.IsGrounded() || !m_requireGrounded) == false) { return false; }

        if (m_targetFinder.m_distanceToPlayer >= m_AttackRange) { return false; }
        // Example: a range of 10 and a minimum of 3 accept distances of 3 and 9.9, but reject 2.9
        // and 10.
        if (m_targetFinder.m_distanceToPlayer < m_AttackRangeMin) { return false; }

        return m_targetFinder.m_isFacingPlayer;
    }

    private void SpawnProjectile()
    {
        // Any x of 0 or less fires to the left.
        float side = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? 1 : -1;
        Vector3 spawnOffset = m_projectileSpawnOffset;
        spawnOffset.x *= side;

        // The projectile is rotated 90 degrees about z when firing right and -90 when firing left.
        // For example, an offset of (1, 0.5, 0) on the left spawns at (-1, 0.5, 0) from the enemy.
        GameObject _arrow = Instantiate(m_projectilePrefab, m_CharacterController.transform.position + spawnOffset, Quaternion.Euler(0, 0, 90 * side));
        _arrow.GetComponent<Arrow>().SetInitialDirection(Vector3.right * side);
        // The prefab must carry an Arrow component, or these GetComponent calls return null and
        // throw.
        _arrow.GetComponent<Arrow>().m_attackEffects = m_attackEffects;
    }

    protected override void HandleAnimationEvent(string _message)
    {
        if (_message == "Attack")
        {
            SpawnProjectile();
        }

    }

    public override string GetSpriteState()
    {
        return m_AnimationName;
    }
}
