/*
 * Moves a grounded enemy toward or away from the player so it holds a preferred distance. It reads
 * distance, direction, line of sight and facing from the AITargetFinder module, which it looks up
 * by name during init. While this module runs, FixedUpdateModule passes a horizontal direction to
 * EnemyAIGrounded.UpdatedMovement and refreshes the aggro flag. While it is idle,
 * InactiveUpdateModule refreshes the same flag so IsApplicable can answer when the state manager
 * selects a module.
 */
using UnityEngine;

public class AIAggroModule : EnemyAIModule
{
    /// <summary>
    /// Set true on start and then recomputed on every update as distance below m_aggroDistance;
    /// while it holds, IsApplicable returns true at once.
    /// </summary>
    private bool m_playerStillHasAggro = false;
    [Header("Movement")]
    [SerializeField] private bool m_requireLineOfSight = true;
    [SerializeField] private float m_aggroDistance = 10;
    [SerializeField] private float m_preferredDistance = 5;
    AITargetFinderModule m_targetFinder;    
    
    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        // This works because the state manager fills its module array before calling InitModule,
        // so the name lookup can find sibling modules during init.
        m_targetFinder = a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder") as AITargetFinderModule;
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_playerStillHasAggro = true;
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    public override void FixedUpdateModule()
    {
        Vector2 dir = m_targetFinder.m_directionToPlayerNormalised;
        
        // Beyond the preferred distance the x direction keeps pointing at the player, and inside
        // it the direction is flipped; with a preferred distance of 5, a distance of 7 approaches
        // and a distance of 3 backs off.
        dir.x = m_targetFinder.m_distanceToPlayer > m_preferredDistance ? dir.x : -dir.x;
        // Within 0.1 of the preferred distance the enemy stops horizontally; a distance of 5.05
        // against 5 gives x = 0, so it does not oscillate around the target distance.
        dir.x = Mathf.Abs(m_targetFinder.m_distanceToPlayer - m_preferredDistance) < .1f ? 0 : dir.x;

        var _controller = m_CharacterController as EnemyAIGrounded;

        _controller.UpdatedMovement(dir);
        // Facing comes from the true direction to the player, not from the possibly flipped move
        // direction, so a retreating enemy still faces the player; an x of exactly 0 counts as
        // left (-1).
        m_CharacterController.SetLastGoodDirection(new Vector2(m_targetFinder.m_directionToPlayerNormalised.x > 0 ? 1 : -1, 0));

        m_playerStillHasAggro = m_targetFinder.m_distanceToPlayer < m_aggroDistance;
    }

    public override void InactiveUpdateModule()
    {
        m_playerStillHasAggro = m_targetFinder.m_distanceToPlayer < m_aggroDistance;
    }

    private bool IsAtEndOfPlatform()
    {
        var _rayMask = 1 << LayerMask.NameToLayer("Level");
        var _lookDistance = m_CharacterController.GetComponent<CapsuleCollider>().height / 2f + m_CharacterController.GetComponent<CapsuleCollider>().radius;
        var forwardDirection = m_ControlledCollider.GetVelocity().x > 0 ? 1 : -1; 
        var _ray = new Ray(m_CharacterController.transform.position + new Vector3(forwardDirection,0,0), Vector3.down);
        var hit = Physics.Raycast(_ray, _lookDistance, _rayMask);
        return !hit;
    }
    
    public override bool IsApplicable()
    {
        // Inside the aggro range with line of sight required, the enemy needs both line of sight
        // and to be facing the player; every other path returns true.
        if (m_playerStillHasAggro)
        {
            return true;
        }
        else if (m_targetFinder.m_distanceToPlayer < m_aggroDistance)
        {
            if (m_requireLineOfSight)
            {
                return m_targetFinder.m_hasLineOfSight && m_targetFinder.m_isFacingPlayer;
            }
        }
        return true;
    }
    
    public override string GetSpriteState()
    {
        // Normalising a zero velocity gives the zero vector, so a magnitude of 0 means standing
        // still and selects Idle.
        Vector2 velocity = m_ControlledCollider.GetVelocity().normalized;
        Vector2 toPlayer = m_targetFinder.m_directionToPlayerNormalised;
        // With a MoveBack state, a dot above 0.2 shows Move only when moving mostly toward the
        // player; toPlayer (1,0) with velocity (-1,0) gives -1 and MoveBack. Without a MoveBack
        // state, any motion is Move.
        if (m_SpriteAnimator.HasState("MoveBack"))
        {
            if (velocity.magnitude > 0)
            {
                if (Vector2.Dot(toPlayer, velocity) > 0.2f)
                {
                    return "Move";
                }
                return "MoveBack";
            }
            else
            {
                return "Idle";
            }
        }
        else {
            if (velocity.magnitude > 0)
            {
                return "Move";
            }
            return "Idle";
        }
    }
}
