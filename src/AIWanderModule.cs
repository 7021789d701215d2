/*
 * Walks the enemy back and forth. It alternates between walking one way for a random time and
 * pausing for a random time. Direction reverses at each switch, or earlier when no ground lies one
 * unit ahead. IsApplicable always returns true.
 */
using UnityEngine;

/**
 * Uses a control collider; make sure its there for the platforming bounds to work; 
 */

public class AIWanderModule : EnemyAIModule
{
    [Header("Movement")]
    [SerializeField]
    private Vector2 m_wanderRange = new Vector2(2.0f, 5.0f);
    [SerializeField]
    private Vector2 m_pauseRange = new Vector2(0.0f, 2.0f);

    private float m_direction = 1.0f;
    private float m_wanderTimeLeft = 3.0f;
    private float m_pauseTimeLeft = 0.0f;

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
        m_wanderTimeLeft = Random.Range(m_wanderRange.x, m_wanderRange.y);
        m_pauseTimeLeft = 0.0f;
        m_direction = Random.value > 0.5 ? 1 : -1;
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    public override void FixedUpdateModule()
    {
        if(m_pauseTimeLeft > 0)
        {
            // While paused, the enemy is held still and the walk timer does not run.
            m_pauseTimeLeft -= Time.deltaTime;
            m_CharacterController.DefaultUpdateMovement(Vector2.zero);
            return;
        }

        Wander();
    }

    private void Wander()
    {
        m_wanderTimeLeft -= Time.deltaTime;
        m_CharacterController.DefaultUpdateMovement(new Vector2(m_direction, 0));

        // Either limit ends a stretch. For example, with 3 s left but no floor ahead, the enemy
        // still turns and pauses.
        if (m_wanderTimeLeft <= 0 || IsAtEndOfPlatform())
        {
            m_wanderTimeLeft = Random.Range(m_wanderRange.x, m_wanderRange.y);
            m_pauseTimeLeft = Random.Range(m_pauseRange.x, m_pauseRange.y);
            m_direction *= -1;
            m_CharacterController.DefaultUpdateMovement(Vector2.zero);
        }
    }


    private bool IsAtEndOfPlatform()
    {
        // Bit mask for the Level layer only.
        LayerMask mask = 1 << LayerMask.NameToLayer("Level");

        // Half the capsule height plus the radius, which reaches one radius below the collider's
        // bottom when the pivot is at its centre.
        float distanceToBottom = m_CharacterController.GetComponent<CapsuleCollider>().height / 2.0f + m_CharacterController.GetComponent<CapsuleCollider>().radius;
        // The probe side follows the actual velocity, not m_direction. Zero velocity probes left.
        float direction = m_ControlledCollider.GetVelocity().x > 0 ? 1 : -1;

        // Casts down from one unit ahead. No Level hit within that length means the platform ends.
        return !Physics.Raycast(
            m_CharacterController.transform.position + new Vector3(direction, 0, 0),
            Vector3.down,
            distanceToBottom,
            mask
            );
    }

    public override bool IsApplicable()
    {
        // is default
        return true;
    }

    public override string GetSpriteState()
    {
        return m_pauseTimeLeft > 0 ? "Idle" : "Move";
    }
}
