/*
 * Samples the player and exposes the results as read-only properties for other modules: position,
 * planar distance, normalised direction, facing, line of sight and velocity. The sampling lives in
 * InactiveUpdateModule. It does nothing if no object tagged Player was found at init.
 */
using UnityEngine;


public class AITargetFinderModule : EnemyAIModule
{
    private LayerMask m_layerMask;

    public bool m_hasLineOfSight { get; private set; }
    public bool m_isFacingPlayer { get; private set; }
    public float m_distanceToPlayer { get; private set; }
    public Vector3 m_directionToPlayerNormalised { get; private set; }
    public Vector3 m_playerPosition { get; private set; }
    public Vector3 m_playerVelocity { get; private set; }

    private GameObject m_player;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_player = GameObject.FindGameObjectWithTag("Player");
        m_layerMask = LayerMask.GetMask("Player", "Level");
    }

    public override void InactiveUpdateModule()
    {
        if (!m_player)
            return;

        m_playerPosition = m_player.transform.position;

        // Vector2.Distance ignores z, while the direction below is normalised in 3D.
        m_distanceToPlayer = Vector2.Distance(m_playerPosition, m_CharacterController.transform.position);
        m_directionToPlayerNormalised = (m_playerPosition - m_CharacterController.transform.position).normalized;

        // A z scale of exactly zero, or a player straight above or below, counts as faced.
        m_isFacingPlayer =
            m_SpriteAnimator.GetZScale() >= 0 && m_directionToPlayerNormalised.x >= 0
            || m_SpriteAnimator.GetZScale() <= 0 && m_directionToPlayerNormalised.x <= 0;
        

        // The ray is limited to the player distance and to the Player and Level layers. Line of
        // sight is true when the first hit is tagged Player; on a miss the previous value is kept.
        if (Physics.Raycast(new Ray(m_CharacterController.transform.position, m_directionToPlayerNormalised), out RaycastHit hitInfo, m_distanceToPlayer, m_layerMask))
        {
            m_hasLineOfSight = hitInfo.collider.CompareTag("Player");
        }

        m_playerVelocity = m_player.GetComponent<ControlledCapsuleCollider>().GetVelocity();
    }
}
