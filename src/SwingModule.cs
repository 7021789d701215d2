/*
 * Swings the player on a line anchored along a configured angle when Swing is pressed in midair.
 * StartModuleImpl picks a side from the last input, raycasts along the mirrored angle to put the
 * anchor on level geometry or at full range, and sets a velocity perpendicular to the line,
 * boosted by falling speed. Each FixedUpdateModule pins the collider at the fixed line length from
 * the anchor, moves it along the tangent and damages what the attack sphere touches. m_hitObjects
 * makes each collider count once per swing. LateUpdate eases the line's start toward the sprite,
 * and EndModuleImpl restores collider length, sprite rotation and the hit list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SwingModule : GroundedControllerAbilityModule
{
    [SerializeField] private Vector3 m_AttackSpherePosOffset = Vector3.zero;
    [SerializeField] private float m_swingSpeed;
    [SerializeField] private float m_swingRange;

    [SerializeField] private float m_maxYVelInfluence;

    [SerializeField] private Vector2 m_initialSwingAngle;

    [SerializeField] private LineRenderer m_lineRenderer;
    [SerializeField] private float m_lineRendererInterp;
    [SerializeField] private Vector2 m_lineRendererOffset;

    [SerializeField] private float m_AttackSphereRadius;
    [SerializeField] private int m_Damage;
    [SerializeField] private LayerMask m_LayerMask;
    [SerializeField] private LayerMask m_levelLayerMask;

    [SerializeField] private SO_SoundEffect m_swingSFX;
    /// <summary>
    /// Source returned by the effect's Play, passed back to Play on the next swing and stopped in
    /// EndModuleImpl.
    /// </summary>
    AudioSource m_swingSFXSource;

    /// <summary>
    /// Line length fixed at swing start; FixedUpdateModule keeps the player exactly this far from
    /// m_swingPoint.
    /// </summary>
    float m_swingDistance;
    /// <summary>
    /// +1 for a rightward swing, -1 otherwise.
    /// </summary>
    float m_directionMultiplier = 1.0f;
    /// <summary>
    /// Extra swing speed taken from the falling speed at the start, clamped to m_maxYVelInfluence.
    /// </summary>
    float m_yBonus;
    Vector2 m_swingPoint;

    /// <summary>
    /// Colliders already struck during the current swing, cleared in EndModuleImpl.
    /// </summary>
    List<Collider> m_hitObjects = new List<Collider>();

    SpriteAnimator m_spriteAnimator;

    public override void InitModule(CharacterControllerBase a_CharacterController)
    {
        base.InitModule(a_CharacterController);
        m_spriteAnimator = m_CharacterController.GetComponentInChildren<SpriteAnimator>();
    }

    protected override void StartModuleImpl()
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.UpdateContextInfo();
        }

        m_swingSFXSource = m_swingSFX.Play(m_swingSFXSource, false);

        // An input x of exactly zero counts as left.
        m_directionMultiplier = m_CharacterController.GetLastGoodInputDirection().x > 0.0f ? 1 : -1;

        Vector2 startPos = m_ControlledCollider.GetCapsuleTransform().GetPosition();

        Vector2 swingAngle = m_initialSwingAngle;
        // Mirrors the configured angle for leftward swings, e.g. (1,2) becomes (-1,2).
        swingAngle.x *= m_directionMultiplier;

        // Without a level hit, the anchor sits at the full swing range; the raycast below shortens
        // it to the level it hits.
        m_swingDistance = m_swingRange;
        m_swingPoint = startPos + swingAngle.normalized * m_swingDistance;

        RaycastHit hitInfo;
        //Adjust swing dist by seeing if we hit ground!
        if (Physics.Raycast(new Ray(startPos, swingAngle), out hitInfo, m_swingRange, m_levelLayerMask))
        {
            m_swingPoint = hitInfo.point;
            m_swingDistance = hitInfo.distance;
        }

        //We want to give the player a bonus to x vel if they are currently falling! :D 
        m_yBonus = Mathf.Min(Mathf.Max(-m_ControlledCollider.GetVelocity().y, 0.0f), m_maxYVelInfluence);

        // Vector2.Perpendicular rotates 90 degrees counterclockwise, so for a rightward angle
        // (1,1) the negated result is (1,-1)/√2. After the multiplier, the player starts moving
        // down toward the facing side.
        Vector2 swingVec = -Vector2.Perpendicular(swingAngle.normalized);

        swingVec *= (m_swingSpeed + m_yBonus) * m_directionMultiplier;

        m_ControlledCollider.SetVelocity(swingVec);
        
        // Point 0 is the player end, which UpdateLine later eases toward the sprite. Point 1 stays
        // on the anchor.
        m_lineRenderer.positionCount = 2;
        m_lineRenderer.SetPosition(0, startPos);
        m_lineRenderer.SetPosition(1, m_swingPoint);

        // Locking the z scale keeps the sprite facing the swing side for the whole swing.
        m_spriteAnimator.LockZScaling(true);
        m_spriteAnimator.UpdateZScale(m_directionMultiplier);
    }

    protected override void EndModuleImpl()
    {
        if(m_swingSFXSource != null)
        {
            m_swingSFXSource.Stop();
        }

        if (m_ControlledCollider != null)
        {
            // Restores the default capsule length, resizing from the bottom.
            m_ControlledCollider.SetLength(m_ControlledCollider.GetDefaultLength(), CapsuleResizeMethod.FromBottom, CapsuleResizeMethod.None);
            m_ControlledCollider.UpdateContextInfo();
        }
        m_lineRenderer.positionCount = 0;

        // Undoes the rotation that FixedUpdateModule applies every step.
        m_spriteAnimator.transform.up = Vector2.up;
        m_spriteAnimator.LockZScaling(false);
        // With no contacts at the end, the falling animation starts here directly.
        if (m_ControlledCollider.GetCollisionInfo().Count == 0)
        {
            m_spriteAnimator.StartAnimation("Falling");
        }

        m_hitObjects.Clear();
    }

    public override void FixedUpdateModule()
    {
        TryKnockBack();

        Vector2 startPos = m_ControlledCollider.GetCapsuleTransform().GetPosition();

        // Direction from the player to the anchor, recomputed each step so the tangent follows the
        // arc.
        Vector2 swingAngle = (m_swingPoint - startPos).normalized;

        Vector2 swingVec = -Vector2.Perpendicular(swingAngle);

        swingVec *= (m_swingSpeed + m_yBonus) * m_directionMultiplier;

        
        // Snapping onto the circle of radius m_swingDistance before moving along the tangent keeps
        // the line length constant. Without it, each tangent step would carry the player outward.
        m_ControlledCollider.SetPosition(m_swingPoint - swingAngle * m_swingDistance);
        // Turns the sprite so its up axis points at the anchor.
        m_spriteAnimator.transform.up = swingAngle;

        m_ControlledCollider.UpdateWithVelocity(swingVec);

        m_CharacterController.TryAligningWithGround();
    }

    private void LateUpdate()
    {
        UpdateLine();
    }

    void UpdateLine()
    {
        // LateUpdate runs whether or not the swing is active, so this guard leaves the line
        // untouched otherwise.
        if (!m_IsActive) { return; }

        Vector2 startPos = m_spriteAnimator.transform.TransformPoint(m_lineRendererOffset);
        Vector2 lastPos = m_lineRenderer.GetPosition(0);

        Vector2 lineDir = startPos - lastPos;

        // Moves a fraction of the gap each frame: with interp 10 and a frame time of 0.02 s, the
        // end covers 20% of the remaining distance.
        lastPos += lineDir * m_lineRendererInterp * Time.deltaTime;

        m_lineRenderer.SetPosition(0, lastPos);
    }

    void TryKnockBack()
    {
        // Hits register only while the player is not moving down.
        if(m_ControlledCollider.GetVelocity().y < 0.0f)
        {
            return;
        }

        // The offset is in sprite space, so the sphere rotates with the sprite. The Vector2 cast
        // sets its z to zero, and trigger colliders are ignored.
        Collider[] hits = Physics.OverlapSphere((Vector2)m_spriteAnimator.transform.TransformPoint(m_AttackSpherePosOffset), m_AttackSphereRadius, m_LayerMask, QueryTriggerInteraction.Ignore);
        foreach (Collider hit in hits)
        {
            // The sphere is tested every step, but this check damages each collider only once per
            // swing.
            if(m_hitObjects.Contains(hit))
            {
                continue;
            }

            m_hitObjects.Add(hit);

            if (hit.TryGetComponent<HealthComponent>(out HealthComponent hitEntity))
            {
                hitEntity.TakeDamage(m_Damage);
            }

            if (hit.TryGetComponent<EnemyAIGrounded>(out EnemyAIGrounded enemy))
            {
                // The enemy is launched with the player's horizontal velocity and 10 upward.
                enemy.LaunchCharacter(new Vector2(m_ControlledCollider.GetVelocity().x, 10), true);
            }
        }

    }

    public override bool IsApplicable()
    {
        // Starts only when airborne and free of contacts on the frame Swing is first pressed.
        // DoesInputExist is checked before the input is read.
        return !m_ControlledCollider.IsGrounded() && m_ControlledCollider.GetCollisionInfo().Count == 0 && 
            DoesInputExist("Swing") && GetButtonInput("Swing").m_WasJustPressed;
    }

    public override bool CanEnd()
    {
        // The swing ends on any contact or as soon as Swing is released.
        return m_ControlledCollider.GetCollisionInfo().Count > 0 || !GetButtonInput("Swing").m_IsPressed;
    }

    public override string GetSpriteState()
    {
        return "Swing";
    }

    void OnDrawGizmosSelected()
    {
        //Draw Attack Sphere!
        Gizmos.DrawWireSphere((Vector2)m_spriteAnimator.transform.TransformPoint(m_AttackSpherePosOffset), m_AttackSphereRadius);

        // The green ray shows the initial swing angle, and the red ray shows the current direction
        // to the anchor.
        Vector2 swingAngle = m_initialSwingAngle;
        swingAngle.x *= m_directionMultiplier;

        Gizmos.color = Color.green;
        Gizmos.DrawRay(m_ControlledCollider.GetCapsuleTransform().GetPosition(), swingAngle.normalized * m_swingDistance);
        Gizmos.color = Color.red;
        Gizmos.DrawRay(m_ControlledCollider.GetCapsuleTransform().GetPosition(), (m_swingPoint - (Vector2)m_ControlledCollider.GetCapsuleTransform().GetPosition()).normalized * m_swingDistance);

    }
}
