/*
 * Boss AI module that serves as either of a paired pair of bosses, Gaia or Void, chosen by
 * m_isGaia. UpdateModule opens an attack window whenever the cooldown completes, and while
 * m_attackTime runs, GetSpriteState reports "Attack". The animation's "Attack" event then calls
 * Attack, which dispatches on the shared phase. Gaia raises a shield and spawns crystals, and
 * breaking every crystal downs the boss until the next Gaia attack. Phase, downed and shield flags
 * are static, so every instance, Gaia and Void alike, reads and writes the same values.
 */
using UnityEngine;

public class GaiaVoidModule : EnemyAIModule
{
    [Header("Movement")]
    [SerializeField] private bool m_isGaia = false;
    [SerializeField] private Vector3 m_positionOffset = new Vector3(2, 7, 0);
    [SerializeField] private GameObject m_shieldFX;
    [SerializeField] private GameObject m_phase1Spawn;
    [SerializeField] private GameObject m_phase2Spawn;
    [SerializeField] private GameObject m_phase3Spawn;
    [SerializeField] private CooldownTimer m_attackCooldown = null;

    /// <summary>
    /// The attack window length; GetSpriteState returns "Attack" until this expires.
    /// </summary>
    private CooldownTimer m_attackTime = new CooldownTimer(1.933f);
    /// <summary>
    /// Static: only GaiaAttack's phase 0 branch advances it, so Void reads whatever phase Gaia has
    /// reached.
    /// </summary>
    private static int m_currentPhase = 0;
    private static bool m_isDowned = false;
    private static bool m_isShieldActive = false;
    /// <summary>
    /// Static, and started once the last crystal breaks. GetSpriteState uses it to choose "Getup".
    /// </summary>
    private static CooldownTimer m_downedTimer = new CooldownTimer(5);
    /// <summary>
    /// Per instance, so only the Gaia instance that spawned the crystals counts them.
    /// </summary>
    private int m_crystalsActive = 0;
    private Material m_materialInstance;
    private AITargetFinderModule m_targetFinder;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);
        m_targetFinder = a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder") as AITargetFinderModule;
        // Renderer.material gives this renderer its own material copy, so the shake changes in
        // Downed affect only this boss.
        m_materialInstance = transform.parent.GetComponentInChildren<SpriteRenderer>().material;
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    /// <summary>
    /// Only x follows the player. The offset's y and z are used as absolute coordinates, so the
    /// boss hovers at a fixed height. Gaia mirrors the x offset: with the default offset and the
    /// player at x = 5, Gaia aims for x = 3 and Void for x = 7.
    /// </summary>
    private Vector3 GetCurrentTargetLocation()
    {
        Vector3 ret = m_positionOffset;

        ret.x *= m_isGaia ? -1 : 1;
        ret.x = m_targetFinder.m_playerPosition.x + ret.x;

        return ret;
    }

    /// <summary>
    /// Only starts the timers; the attack itself waits for the animation event.
    /// </summary>
    public override void UpdateModule()
    {
        if (m_attackCooldown.IsComplete)
        {
            m_attackCooldown.SetLastUse();
            m_attackTime.SetLastUse();
        }
    }

    private void Attack()
    {
        if (m_isGaia)
            GaiaAttack();
        else
            VoidAttack();
    }

    private void GaiaAttack()
    {
        // m_isDowned is cleared only here. Being static, this also ends the downed state of the
        // other instance.
        if(m_isDowned)
        {
            m_isDowned = false;
            SpawnCrystals(3);
            m_isShieldActive = true;
            return;
        }
        switch(m_currentPhase)
        {
            // The opening attack raises the shield, spawns three crystals and moves to phase 1.
            // Later phases each add one crystal per attack.
            case 0:
                m_isShieldActive = true;
                SpawnCrystals(3);
                m_currentPhase++;
                break;
            case 1:
                SpawnCrystals(1);
                break;
            case 2:
                SpawnCrystals(1);
                break;
            case 3:
                SpawnCrystals(1);
                break;
        }
    }

    /// <summary>
    /// Each loop pass counts as one attempt. A ray that misses the "Level" layer within 30 units
    /// spawns nothing, so fewer crystals than requested can appear.
    /// </summary>
    private void SpawnCrystals(int _numToSpawn)
    {
        int numSpawned = 0;

        while (numSpawned < _numToSpawn)
        {
            // Picks a random x across the camera view at mid-height and casts down to find ground
            // under it. Only the hit's x is kept, because y is then fixed at 9.33.
            Vector3 rayPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, 0.5f));
            rayPos.z = 0;
            RaycastHit raycastHit;
            if (Physics.Raycast(rayPos, Vector3.down, out raycastHit, 30.0f, 1 << LayerMask.NameToLayer("Level")))
            {
                Vector3 spawnPos = raycastHit.point;
                spawnPos.y = 9.33f;
                // The count rises only for crystals actually spawned, which keeps it in step with
                // the HasDied listeners added below.
                m_crystalsActive++;
                GameObject crystal = GameObject.Instantiate(
                    m_phase3Spawn,
                    spawnPos,
                    Quaternion.identity);

                crystal.GetComponentInChildren<Character>().HasDied.AddListener(OnCrystalBreak);

                crystal.SetActive(true);
            }
            numSpawned++;
        }
    }
        
    /// <summary>
    /// Spawns m_phase3Spawn at the same kind of ground-found point as the crystals. It adds no
    /// break listener, so these instances never change m_crystalsActive.
    /// </summary>
    private void SpawnBeam(int _numToSpawn)
    {
        for (int i = 0; i < _numToSpawn; i++)
        {
            Vector3 rayPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, 0.5f));
            rayPos.z = 0;
            RaycastHit raycastHit;
            if(Physics.Raycast(rayPos, Vector3.down, out raycastHit, 30.0f, 1 << LayerMask.NameToLayer("Level")))
            {
                Vector3 spawnPos = raycastHit.point;
                spawnPos.y = 9.33f;

                GameObject beamManager = GameObject.Instantiate(
                    m_phase3Spawn,
                    spawnPos,
                    Quaternion.identity);

                beamManager.SetActive(true);
            }
        }
    }

    /// <summary>
    /// When the last counted crystal dies, the boss is downed, the downed timer starts and the
    /// shield drops. The count is never reset elsewhere.
    /// </summary>
    private void OnCrystalBreak()
    {
        m_crystalsActive--;
        if(m_crystalsActive == 0)
        {
            m_isDowned = true;
            m_downedTimer.SetLastUse();
            m_isShieldActive = false;
        }
    }

    private void VoidAttack()
    {
        Vector3 spawnPos;
        Vector3 rayPos;

        switch (m_currentPhase)
        {
            case 0:
                // Void never advances the phase, so it stays here until Gaia's first attack moves
                // the shared phase on.
                m_isShieldActive = true;
                break;
            case 1:

                rayPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, Random.value));
                rayPos.z = 0;
                spawnPos = rayPos;
                GameObject.Instantiate(
                    m_phase1Spawn,
                    spawnPos,
                    Quaternion.identity)
                    .SetActive(true);
                break;
            case 2:

                rayPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, Random.value));
                rayPos.z = 0;
                spawnPos = rayPos;
                GameObject.Instantiate(
                    m_phase1Spawn,
                    spawnPos,
                    Quaternion.identity).SetActive(true);

                // Lands 3.5 units ahead of the player along their movement direction. A zero
                // velocity normalizes to zero, so a still player gets the spawn directly on them.
                // The y value is raised to at least 2.34.
                spawnPos = m_targetFinder.m_playerPosition + m_targetFinder.m_playerVelocity.normalized * 3.5f;
                spawnPos.y = spawnPos.y < 2.34f ? 2.34f : spawnPos.y;
                GameObject.Instantiate(
                    m_phase2Spawn,
                    spawnPos,
                    Quaternion.identity)
                    .SetActive(true);
                break;
            case 3:
                // Integer Random.Range excludes the upper bound, giving 1, 2 or 3 with equal odds.
                int randomAction = Random.Range(1, 4);

                if(randomAction == 1)
                {
                    rayPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, Random.value));
                    rayPos.z = 0;
                    spawnPos = rayPos;
                    GameObject.Instantiate(
                        m_phase1Spawn,
                        spawnPos,
                        Quaternion.identity)
                        .SetActive(true);
                    return;
                }
                else if (randomAction == 2)
                {
                    spawnPos = m_targetFinder.m_playerPosition + m_targetFinder.m_playerVelocity.normalized * 3.5f;
                    spawnPos.y = spawnPos.y < 2.34f ? 2.34f : spawnPos.y;
                    GameObject.Instantiate(
                        m_phase2Spawn,
                        spawnPos,
                        Quaternion.identity)
                        .SetActive(true);
                    return;
                }
                else
                    SpawnBeam(1);

                break;
        }
    }

    public override void FixedUpdateModule()
    {
        // Shield visuals follow the static flag, so both bosses show the shield the same frames.
        if (m_shieldFX.activeSelf != m_isShieldActive)
            m_shieldFX.SetActive(m_isShieldActive);

        if (m_isDowned)
        {
            Downed();
            return;
        }

        // Speed is scaled by distance: InverseLerp(0, 3, d) gives 0.5 at 1.5 units and full speed
        // from 3 units on, so the boss slows as it arrives.
        Vector2 currentDirectionToTarget = (GetCurrentTargetLocation() - m_CharacterController.transform.position).normalized;
        float distanceToTarget = Vector2.Distance(GetCurrentTargetLocation(), m_CharacterController.transform.position);

        // Faces the player. An x direction of exactly 0 counts as left.
        m_CharacterController.SetLastGoodDirection(new Vector2(m_targetFinder.m_directionToPlayerNormalised.x > 0 ? 1 : -1, 0));

        m_CharacterController.DefaultUpdateMovement(currentDirectionToTarget * Mathf.InverseLerp(0, 3, distanceToTarget));
    }

    /// <summary>
    /// Sinks at full speed until the boss reaches y 2.6, then zeroes the sprite shake.
    /// </summary>
    private void Downed()
    {
        if (m_CharacterController.transform.position.y > 2.6f)
            m_CharacterController.DefaultUpdateMovement(Vector2.down);
        else
        {
            m_materialInstance.SetFloat("_ShakeUvX", 0);
            m_materialInstance.SetFloat("_ShakeUvY", 0);
        }
    }

    public override bool IsApplicable()
    {
        return true;
    }

    public override string GetSpriteState()
    {
        if (m_isDowned)
        {
            // While downed: "Getup" once the timer ends, "Downed" at or below y 3, and "Idle"
            // while still descending.
            if (m_downedTimer.IsComplete)
                return "Getup";
            else
                if (m_CharacterController.transform.position.y <= 3)
                return "Downed";
            else
                return "Idle";
        }

        if (!m_attackTime.IsComplete)
            return "Attack";

        return "Move";
    }

    protected override void HandleAnimationEvent(string _message)
    {
        if (_message == "Attack")
            Attack();
    }

    private void OnDrawGizmosSelected()
    {
        // The target finder is only assigned in InitModule, so the gizmo is drawn only in play
        // mode.
        if (!Application.isPlaying)
            return;

        Gizmos.DrawWireSphere(GetCurrentTargetLocation(), 0.5f);
    }
}
