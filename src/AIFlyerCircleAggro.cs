/*
 * Moves a flying enemy around the player while it holds aggro. Each activation picks a random
 * side, distance and side angle. GetCurrentTargetLocation turns these into a goal point: beside
 * the player with a small orbit when the flyer is already on its chosen side, or above the player
 * otherwise, so the flyer crosses over. FixedUpdateModule steers toward that point, faces the
 * player and refreshes aggro from distance; InactiveUpdateModule refreshes aggro too. All player
 * data comes from the shared target finder.
 */
using UnityEngine;

public class AIFlyerCircleAggro : EnemyAIModule
{
    [Header("Movement")]
    [SerializeField]
    private bool m_requireLineOfSight = true;
    [SerializeField]
    private float m_aggroDistance = 10.0f;
    [SerializeField]
    private float m_preferredDistanceMin = 4.5f;
    [SerializeField]
    private float m_preferredDistanceMax = 5.5f;
    [SerializeField]
    private float m_circleRadius = 0.3f;
    [SerializeField]
    private Vector3 m_sideNodeAngleMin = new Vector3(0.98f, 0.17f, 0.0f);
    [SerializeField]
    private Vector3 m_sideNodeAngleMax = new Vector3(0.75f, 0.66f, 0.0f);
    [SerializeField]
    private Vector3 m_topNodeOffset = new Vector3(0.2f, 2.0f, 0.0f);

    private bool m_playerStillHasAggro = false;
    /// <summary>
    /// Random phase for the orbit, so flyers started together do not circle in step.
    /// </summary>
    private int m_circleTimingOffset = 1;
    private AITargetFinderModule m_targetFinder;

    /// <summary>
    /// The chosen side is +1 for right of the player and -1 for left. It also flips the x of the
    /// whole offset.
    /// </summary>
    private float m_preferredSide = -1;
    private float m_preferredDistance = 5;
    private Vector3 m_sideNodeAngle = Vector3.zero;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_targetFinder = a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder") as AITargetFinderModule;
        // The integer overload of Random.Range excludes the upper bound, giving 0 to 99.
        m_circleTimingOffset = Random.Range(0, 100);
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_playerStillHasAggro = true;

        m_preferredSide = Random.value > 0.5 ? 1 : -1;
        m_preferredDistance = Random.Range(m_preferredDistanceMin, m_preferredDistanceMax);
        // Random blend of the two directions. Only its normalised direction is used, scaled by the
        // chosen distance.
        m_sideNodeAngle = Vector3.Lerp(m_sideNodeAngleMin, m_sideNodeAngleMax, Random.value);
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    private Vector3 GetCurrentTargetLocation()
    {
        Vector3 center = m_targetFinder.m_playerPosition;

        Vector3 offsetFromCenter = m_topNodeOffset;

         // True when the flyer is already on its preferred side. For example, with the player to
         // the right (x > 0) and side -1, the XOR is true and the point is placed left of the
         // player.
         if (m_targetFinder.m_directionToPlayerNormalised.x > 0 ^ m_preferredSide > 0)
            {
            offsetFromCenter = m_sideNodeAngle.normalized * m_preferredDistance;

            // The angle advances 5 radians per second, so one orbit takes about 1.26 seconds.
            float angle = Time.time * 5 + m_circleTimingOffset;
            Vector3 orbitOffset = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * m_circleRadius;
            offsetFromCenter += orbitOffset;
        } 

        // Mirrors either offset. For example, the top offset (0.2, 2) with side -1 becomes (-0.2,
        // 2).
        offsetFromCenter.x *= m_preferredSide;

        return center + offsetFromCenter;

    }

    public override void FixedUpdateModule()
    {
        // The vector is normalised in 3D and then narrowed to 2D, so any z difference shortens the
        // movement input.
        Vector2 currentDirection = (GetCurrentTargetLocation() - m_CharacterController.transform.position).normalized;
        m_CharacterController.DefaultUpdateMovement(currentDirection);

        // The flyer faces the player whatever its travel direction. An x of exactly zero counts as
        // left.
        m_CharacterController.SetLastGoodDirection(new Vector2(m_targetFinder.m_directionToPlayerNormalised.x > 0 ? 1 : -1, 0));

        m_playerStillHasAggro = m_targetFinder.m_distanceToPlayer < m_aggroDistance;
    }

    public override void InactiveUpdateModule()
    {
        m_playerStillHasAggro = m_targetFinder.m_distanceToPlayer < m_aggroDistance;
    }

    public override bool IsApplicable()
    {
        // Once aggro is held, the module stays applicable until the distance reaches
        // m_aggroDistance.
        if (m_playerStillHasAggro)
            return true;

        if (m_targetFinder.m_distanceToPlayer >= m_aggroDistance || !m_requireLineOfSight)
            return true;

        // When line of sight is required, a nearby player must be both visible and faced to
        // trigger the module.
        return m_targetFinder.m_hasLineOfSight && m_targetFinder.m_isFacingPlayer;
    }

    public override string GetSpriteState()
    {
        Vector2 myDirection = m_ControlledCollider.GetVelocity().normalized;
        Vector2 playerDirection = m_targetFinder.m_directionToPlayerNormalised;

        // custom sprite state stuff for backflip
        if (!m_SpriteAnimator.HasState("MoveBack"))
        {
            if (myDirection.magnitude > 0)
                return "Move";
            else
                return "Idle";
        }

        if (myDirection.magnitude == 0)
            return "Idle";

        // Moving mostly away from the player (a dot product of at most 0.2) plays the backward
        // move animation.
        if (Vector2.Dot(playerDirection, myDirection) > 0.2f)
            return "Move";
        else
            return "MoveBack";
    }


    private void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
            return;
        
        Gizmos.DrawWireSphere(GetCurrentTargetLocation(), 0.5f);
    }
}
