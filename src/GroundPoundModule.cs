/*
 * Runs a downward stomp: activation sends the character straight down, damages and launches
 * enemies in a sphere near it, and starts a looping air sound. Each fixed step after that speeds
 * up the fall and breaks breakable floors just below. It also triggers the landing blast once, on
 * the first grounded step. The landing blast stops the air sound, shakes the camera, spawns a fire
 * effect and hits a box of enemies. After landing, the module keeps running until it has been
 * grounded for m_GroundDelay seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroundPoundModule : GroundedControllerAbilityModule
{
    [SerializeField] float m_GroundDelay;
    [SerializeField] float m_StartSpeed;
    [SerializeField] float m_Acceleration;
    [SerializeField] Vector3 m_AttackSpherePosOffset;
    // Ground attack
    [SerializeField] Vector3 m_GroundAttackBoxOffset;
    [SerializeField] Vector3 m_GroundAttackBoxHalfExtents;
    [SerializeField] float m_AttackSphereRadius;
    [SerializeField] float m_KnockDownPower;
    [SerializeField] int m_KnockDownDamage;
    [SerializeField] LayerMask m_LayerMask;
    [SerializeField] LayerMask m_LevelLayerMask;
    [SerializeField] GameObject m_FireEffectPS;
    [SerializeField] SO_SoundEffect m_airSFX = default;
    [SerializeField] SO_SoundEffect m_poundSFX = default;
    AudioSource m_airSFXSource;

    /// <summary>
    /// Counts down only while grounded, so the post-landing pause lasts m_GroundDelay however long
    /// the fall takes.
    /// </summary>
    float m_DelayLeft;
    /// <summary>
    /// Guards Pound so the landing blast fires once per activation, even though the character stays
    /// grounded for several steps.
    /// </summary>
    bool m_PoundReady = true;

    protected override void StartModuleImpl()
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.UpdateContextInfo();
        }
        m_DelayLeft = m_GroundDelay;
        Vector3 newVel = m_ControlledCollider.GetVelocity();
        newVel.y = -m_StartSpeed;
        // Horizontal speed is removed, so the stomp always drops vertically from where it started.
        newVel.x = 0;
        m_ControlledCollider.SetVelocity(newVel);
        // The starting knock-up deals the knock-down damage and, unlike the landing box, also hits
        // trigger colliders.
        KnockDownEnemies();
        // Re-armed on every activation, since Pound clears it on landing.
        m_PoundReady = true;
        m_airSFXSource = m_airSFX.Play(m_airSFXSource, false);
    }
    protected override void EndModuleImpl()
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.UpdateContextInfo();
        }
    }

    public override void FixedUpdateModule()
    {
        // Checked before the velocity update, so the pound uses the grounded state left by the
        // previous step.
        if (m_ControlledCollider.IsGrounded() && m_PoundReady)
        {
            Pound();
        }
        // Runs on every step, airborne or not, so floors within 2 units below break before and
        // after impact.
        BreakFloors();

        Vector3 newVel = m_ControlledCollider.GetVelocity();
        // Inside FixedUpdate Unity reports the fixed step here. With acceleration 50 and a 0.02 s
        // step, downward speed grows by 1 per step.
        newVel.y -= m_Acceleration * Time.deltaTime;
        m_ControlledCollider.UpdateWithVelocity(newVel);
    }

    void BreakFloors()
    {
        RaycastHit hit;
        // Casts from the character origin, 2 units down, against level geometry only, and breaks
        // only the first collider hit.
        if (Physics.Raycast(m_CharacterController.transform.position, Vector2.down, out hit, 2f, m_LevelLayerMask))
        {
            if (hit.collider.TryGetComponent(out BreakableFloor breakableFloor))
            {
                breakableFloor.BreakFloor();
            }
        }
    }

    public override void UpdateModule()
    {
        m_DelayLeft -= m_ControlledCollider.IsGrounded() ? Time.deltaTime : 0;
    }
    public override bool IsApplicable()
    {
        if (m_IsActive)
        {
            return m_DelayLeft > 0.0f;
        }

        // Activation requires being airborne, a cached jump and a downward move input in the same
        // check.
        return !m_ControlledCollider.IsGrounded() && m_CharacterController.GetJumpIsCached() && GetDirInput("Move").m_Direction == DirectionInput.Direction.Down;
    }

    public override string GetSpriteState()
    {
        if (!m_ControlledCollider.IsGrounded())
        {
            return "Stomp";
        }

        return "StompGround";
    }

    /// <summary>
    /// Together with IsApplicable, this keeps the module active until the grounded delay has been
    /// used up.
    /// </summary>
    public override bool CanEnd()
    {
        return m_DelayLeft <= 0;
    }

    void KnockDownEnemies()
    {
        Vector3 attackPos = m_AttackSpherePosOffset;
        // The sphere offset is mirrored by the last velocity direction; zero or negative x counts
        // as facing left.
        attackPos.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? attackPos.x : -attackPos.x;
        Collider[] enemies = Physics.OverlapSphere(m_CharacterController.transform.position + attackPos, m_AttackSphereRadius, m_LayerMask, QueryTriggerInteraction.Collide);
        var hitObjects = new HashSet<GameObject>();
        foreach (Collider collider in enemies)
        {
            // Skips further colliders on a GameObject already handled, so an enemy with several
            // colliders takes damage and knock-up only once.
            if (!hitObjects.Add(collider.gameObject)) continue;
            if (collider.TryGetComponent(out HealthComponent component))
            {
                component.TakeDamage(m_KnockDownDamage);
            }
            if (collider.TryGetComponent(out EnemyAIGrounded enemyAI))
            {
                Vector2 knockbackPower = new Vector2(0, m_KnockDownPower);
                // Launch is purely vertical, with strength m_KnockDownPower.
                enemyAI.LaunchCharacter(knockbackPower, true);
            }
        }
    }

    void Pound()
    {
        if (m_airSFXSource != null)
        {
            m_airSFXSource.Stop();
        }
        m_poundSFX.Play();
        m_PoundReady = false;
        CameraShake.Instance.AddTrauma(0.5f);
        Instantiate(m_FireEffectPS, m_CharacterController.transform.position, Quaternion.identity);
        // Half extents are used as given, so the hit box is twice m_GroundAttackBoxHalfExtents
        // across; it is not mirrored by facing. Trigger colliders follow the project's default
        // query setting here.
        Collider[] enemies = Physics.OverlapBox(m_CharacterController.transform.position + m_GroundAttackBoxOffset, m_GroundAttackBoxHalfExtents, Quaternion.identity, m_LayerMask);
        var hitObjects = new HashSet<GameObject>();
        foreach (Collider collider in enemies)
        {
            if (!hitObjects.Add(collider.gameObject)) continue;
            if (collider.TryGetComponent(out HealthComponent component))
            {
                // Landing damage and launch strength are fixed at 100 and 10 rather than taken
                // from the serialized knock-down values.
                component.TakeDamage(100);
            }
            if (collider.TryGetComponent(out EnemyAIGrounded enemyAI))
            {
                Vector2 knockbackPower = new Vector2(0, 10.0f);
                enemyAI.LaunchCharacter(knockbackPower, true);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Vector3 attackPos = m_AttackSpherePosOffset;

        attackPos.x = m_CharacterController.GetLastGoodVelocityDirection().x > 0 ? attackPos.x : -attackPos.x;
        Gizmos.DrawWireSphere(m_CharacterController.transform.position + attackPos, m_AttackSphereRadius);
        // Doubled to draw the full box that OverlapBox tests with half extents.
        Gizmos.DrawWireCube(m_CharacterController.transform.position + m_GroundAttackBoxOffset, m_GroundAttackBoxHalfExtents * 2);
    }
}
