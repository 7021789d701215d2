/*
 * Void boss AI module with per-instance state. It hovers at a fixed height to one side of the
 * player and attacks from the "Attack" animation event with skulls, dragon strikes and beams. Its
 * phase is set from its health fraction on every hit. About 0.2 s after InitModule it links to a
 * GaiaModule if one exists. It then copies Gaia's shield state, is downed when Gaia signals, and
 * shares Gaia's downed timer. Without Gaia it roams between the x bounds instead, and its downed
 * logic never activates.
 */
using UnityEngine;

public class VoidModule : EnemyAIModule
{
    [Header("Movement")]
    [SerializeField] private Vector3 m_positionOffset = new Vector3(2, 31, 0);
    [SerializeField] private Vector2 m_positionOffsetXMinMax = new Vector2(-10, 10);
    [SerializeField] private GameObject m_shieldFX;
    [SerializeField] private GameObject m_skullPrefab;
    [SerializeField] private GameObject m_dragonPrefab;
    [SerializeField] private GameObject m_beamPrefab;
    [SerializeField] private CooldownTimer m_attackCooldown = null;

    private CooldownTimer m_attackTime = new CooldownTimer(1.933f);
    private bool m_rightSide = true;
    private int m_currentPhase = 0;
    private bool m_isDowned = false;
    private float m_downedYPos = 0;
    /// <summary>
    /// Stays null without Gaia. m_isDowned can then never become true, so the checks that read this
    /// timer are never reached.
    /// </summary>
    private CooldownTimer m_downedTimer;
    private Material m_materialInstance;
    private AITargetFinderModule m_targetFinder;
    private GaiaModule m_gaia;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);
        m_targetFinder = a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder") as AITargetFinderModule;
        m_materialInstance = transform.parent.GetComponentInChildren<SpriteRenderer>().material;
        GetHealthComponent().DamageTaken.AddListener(ChangePhase);
        // Invoke defers the lookup, so a GaiaModule that appears within 0.2 s is still found.
        Invoke("DelayedInit", 0.2f);
    }

    private void DelayedInit()
    {
        m_gaia = FindObjectOfType<GaiaModule>();
        if(m_gaia)
        {
            m_gaia.OnDowned.AddListener(OnDowned);
            m_gaia.OnShieldStateChange.AddListener(ChangeShieldState);
            m_downedTimer = m_gaia.GetDownedTimer();
            m_rightSide = true;
        }
    }

    protected override void StartModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    protected override void EndModuleImpl()
    {
        m_ControlledCollider?.UpdateContextInfo();
    }

    private void ChangeShieldState(bool _shieldOn)
    {
        // Immunity and the shield visuals change together, following Gaia's shield.
        m_Enemy.SetImmunity(_shieldOn);
        m_shieldFX.SetActive(_shieldOn);
    }

    private void OnDowned()
    {
        RaycastHit raycastHit;
        // The rest height is 1.2 above the ground below. If the ray misses, the previous height is
        // kept, which starts at 0.
        if (Physics.Raycast(transform.position, Vector3.down, out raycastHit, 30.0f, 1 << LayerMask.NameToLayer("Level")))
        {
            m_downedYPos = raycastHit.point.y + 1.2f;
        }

        m_downedTimer.SetLastUse();
        m_isDowned = true;
    }

    /// <summary>
    /// Only x follows the player, and y is an absolute height. Without Gaia the target drops 4 and
    /// the side flips at the bounds: with the default offset and the player at x = 9, the target 11
    /// exceeds 10, so the next call aims for 7. It flips back only when the target drops below -10.
    /// With Gaia the side stays right and x is clamped to [-8, 12]. This runs several times per
    /// physics step and can change m_rightSide each time.
    /// </summary>
    private Vector3 GetCurrentTargetLocation()
    {
        Vector3 ret = m_positionOffset;

        ret.x = m_targetFinder.m_playerPosition.x + ret.x * (m_rightSide ? 1 : -1);

        if (!m_gaia)
        {
            ret.y -= 4;
            if (ret.x > m_positionOffsetXMinMax.y)
                m_rightSide = false;
            if (ret.x < m_positionOffsetXMinMax.x)
                m_rightSide = true;
        }
        else
        {
            ret.x = Mathf.Clamp(ret.x, m_positionOffsetXMinMax.x + m_positionOffset.x, m_positionOffsetXMinMax.y + m_positionOffset.x);
        }

        return ret;
    }

    public override void UpdateModule()
    {
        // In phase 0, attacks begin only once the boss is within 0.5 units of its hover point.
        if (m_currentPhase == 0 && Vector2.Distance(GetCurrentTargetLocation(), m_CharacterController.transform.position) > 0.5f)
            return;

        if (m_attackCooldown.IsComplete)
        {
            m_attackCooldown.SetLastUse();
            m_attackTime.SetLastUse();
        }
    }

    /// <summary>
    /// The ray starts at the player's x and the camera's mid-height, and the beam spawns 8 units
    /// above the ground hit. A miss spawns nothing.
    /// </summary>
    private void SpawnBeam(int _numToSpawn)
    {
        for (int i = 0; i < _numToSpawn; i++)
        {
            Vector3 rayPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, 0.5f));
            rayPos.z = 0;
            rayPos.x = m_targetFinder.m_playerPosition.x;
            RaycastHit raycastHit;
            if (Physics.Raycast(rayPos, Vector3.down, out raycastHit, 30.0f, 1 << LayerMask.NameToLayer("Level")))
            {
                Vector3 spawnPos = raycastHit.point;
                spawnPos.y += 8;

                GameObject beamManager = GameObject.Instantiate(
                    m_beamPrefab,
                    spawnPos,
                    Quaternion.identity);

                beamManager.SetActive(true);
            }
        }
    }

    private void SpawnSkull(int _numToSpawn)
    {
        int numSpawned = 0;

        while (numSpawned < _numToSpawn)
        {
            Vector3 spawnPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, Random.value));
            spawnPos.z = 0;
            GameObject skull = GameObject.Instantiate(
                m_skullPrefab,
                spawnPos,
                Quaternion.identity);

            // Summoned skulls drop no loot. The skull prefab therefore has to carry an EnemyLoot.
            skull.GetComponent<EnemyLoot>().RemoveLootDrops();

            numSpawned++;
        }
    }

    private void SpawnDragonStrike()
    {
        // Aims 3.5 units ahead of the player's motion and 2.5 units higher. A zero velocity
        // normalizes to zero, so the strike is centred on a still player.
        Vector3 spawnPos = m_targetFinder.m_playerPosition + m_targetFinder.m_playerVelocity.normalized * 3.5f;
        spawnPos.y += 2.5f;
        GameObject.Instantiate(
            m_dragonPrefab,
            spawnPos,
            Quaternion.identity)
            .SetActive(true);
    }

    /// <summary>
    /// Runs on every hit. The float cast avoids integer division: 50 of 100 health gives 0.5, so
    /// phase 2 with a 4 s cooldown. A hit taken during phase 0 skips the opening three-skull
    /// attack. Phase 1 keeps whatever cooldown is already set.
    /// </summary>
    private void ChangePhase()
    {
        HealthComponent healthComponent = GetHealthComponent();
        float percentHealth = (float)healthComponent.GetHealth() / healthComponent.GetMaxHealth();

        if (percentHealth > 0.66f)
            m_currentPhase = 1;
        else if (percentHealth > 0.33f)
            m_currentPhase = 2;
        else
            m_currentPhase = 3;

        if (m_currentPhase == 2)
            m_attackCooldown.SetCooldown(4);
        if (m_currentPhase == 3)
            m_attackCooldown.SetCooldown(3.5f);
    }

    private void Attack()
    {
        // Getting up spawns three skulls. While still downed before the timer ends, attacks fall
        // through to the phase choices below.
        if (m_isDowned && m_downedTimer.IsComplete)
        {
            m_isDowned = false;
            SpawnSkull(3);
            return;
        }
        if(m_currentPhase == 0)
        {
            SpawnSkull(3);
            m_currentPhase++;
            return;
        }
        int randomAction;
        switch (m_currentPhase)
        {
            case 1:
                randomAction = 1;
                break;
            case 2:
                // Integer Random.Range excludes the upper bound: phase 2 picks skull or dragon,
                // and phase 3 adds the beam.
                randomAction = Random.Range(1, 3);
                break;
            case 3:
                randomAction = Random.Range(1, 4);
                break;
            default:
                return;
        }

        if (randomAction == 1)
            SpawnSkull(1);
        else if (randomAction == 2)
            SpawnDragonStrike();
        else
            SpawnBeam(1);
    }

    public override void FixedUpdateModule()
    {
        if (m_isDowned)
        {
            Downed();
            return;
        }

        // Without Gaia, a shield left active is turned off along with the immunity it grants.
        if (!m_gaia && m_shieldFX.activeSelf)
        {
            m_shieldFX.SetActive(false);
            m_Enemy.SetImmunity(false);
        }

        Vector2 currentDirectionToTarget = (Vector2)(GetCurrentTargetLocation() - m_CharacterController.transform.position).normalized;
        float distanceToTarget = Vector2.Distance(GetCurrentTargetLocation(), m_CharacterController.transform.position);

        m_CharacterController.SetLastGoodDirection(new Vector2(m_targetFinder.m_directionToPlayerNormalised.x > 0 ? 1 : -1, 0));

        // Same distance-scaled approach as Gaia: full speed from 3 units away, slowing to a stop
        // at the target.
        m_CharacterController.DefaultUpdateMovement(currentDirectionToTarget * Mathf.InverseLerp(0, 3, distanceToTarget));
    }

    /// <summary>
    /// Descends until reaching the rest height found in OnDowned, then zeroes the sprite shake.
    /// </summary>
    private void Downed()
    {
        if (m_CharacterController.transform.position.y > m_downedYPos)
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
            // "Getup" once Gaia's shared downed timer ends, "Downed" at or below the rest height,
            // and "Idle" while still falling.
            if (m_downedTimer.IsComplete)
                return "Getup";
            else
                if (m_CharacterController.transform.position.y <= m_downedYPos)
                return "Downed";
            else
                return "Idle";
        }

        if (!m_attackTime.IsComplete)
            return "Attack";

        return "Move";
    }

    public GameObject GetShieldObject()
    {
        return m_shieldFX;
    }

    /// <summary>
    /// Looked up on each call. ChangePhase and the damage subscription both go through here.
    /// </summary>
    public HealthComponent GetHealthComponent()
    {
        return m_CharacterController.GetComponent<HealthComponent>();
    }

    protected override void HandleAnimationEvent(string _message)
    {
        if (_message == "Attack")
            Attack();
    }

    private void OnDrawGizmosSelected()
    {
        if (!Application.isPlaying)
            return;

        Gizmos.DrawWireSphere(GetCurrentTargetLocation(), 0.5f);
    }
}
