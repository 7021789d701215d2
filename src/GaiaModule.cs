/*
 * Runs a boss that floats at an offset from the player and moves through shield phases. Each
 * Attack animation event spawns crystals or hornets according to the current phase. Spawned
 * crystals are counted, and when the last one breaks the boss drops its shield, sinks to the
 * ground and stays downed. The next Attack event then restores the shield, spawns three crystals
 * and picks a phase from the remaining health. UpdateModule restarts the attack time whenever the
 * cooldown ends, GetSpriteState maps the downed, attacking and moving states to animation names,
 * and OnShieldStateChange and OnDowned let other components follow these transitions.
 */
using UnityEngine;
using UnityEngine.Events;

public class GaiaModule : EnemyAIModule
{
	[Header("Movement")]
	[SerializeField] private Vector3 m_positionOffset = new Vector3(2, 31, 0);
	[SerializeField] private Vector2 m_positionOffsetXMinMax = new Vector2(-10, 10);
	/// <summary>
	/// Sets how long GetSpriteState reports Attack after each cooldown cycle begins.
	/// </summary>
	private CooldownTimer m_attackTime = new CooldownTimer(1.933f);
    [HideInInspector] public UnityEvent<bool> OnShieldStateChange;

	[SerializeField] private GameObject m_shieldFX;
	[SerializeField] private GameObject m_crystalSpawn;
    [SerializeField] private GameObject m_hornetPrefab;
    [SerializeField] private CooldownTimer m_attackCooldown;

    [SerializeField] private CooldownTimer m_downedTimer;
    [HideInInspector] public UnityEvent OnDowned;

    private int m_currentPhase = 0;
    private bool m_isDowned = false;
    private int m_crystalsActive = 0;
    private bool m_leftSide = true;
	private Material m_materialInstance;

	private AITargetFinderModule m_targetFinder;
	private VoidModule m_void;
	private int m_currentCrystalsSpawned = 0;
	/// <summary>
	/// Caps single-crystal spawns in phases 1 to 3 between downings. The count resets whenever the
	/// boss recovers.
	/// </summary>
	private int m_maxCrystalsPerDowning = 5;
	private float m_downedYPos;

    public override void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        base.InitModule(a_CharacterControllerBase);

        m_targetFinder = (AITargetFinderModule)a_CharacterControllerBase.GetStateManager().GetModuleWithName("AITargetFinder");

		m_materialInstance = gameObject.transform.parent.GetComponentInChildren<SpriteRenderer>().material;

		// The VoidModule lookup runs 0.2 seconds later, so until then GetCurrentTargetLocation
		// takes the unclamped branch.
		Invoke("DelayedInit", 0.2f);
    }

	private void DelayedInit()
    {
		m_void = FindObjectOfType<VoidModule>();

		m_leftSide = true;
	}
	protected override void StartModuleImpl()
	{
		m_ControlledCollider?.UpdateContextInfo();
	}

	protected override void EndModuleImpl()
	{
		m_ControlledCollider?.UpdateContextInfo();
	}

	private Vector3 GetCurrentTargetLocation()
	{
		Vector3 targetPosition = m_positionOffset;
		// Example: with the player at x 5 and an offset x of 2, the left side gives 7 and the
		// right side gives 3.
		targetPosition.x = m_targetFinder.m_playerPosition.x + (targetPosition.x * (m_leftSide ? 1 : -1));
		if (m_void)
		{
            // With a VoidModule present, the target is clamped to the range shifted by the offset,
            // which is -8 to 12 with the defaults.
            targetPosition.x = Mathf.Clamp(targetPosition.x, m_positionOffsetXMinMax.x + m_positionOffset.x, m_positionOffsetXMinMax.y + m_positionOffset.x);
        }
		else
        {
			// Without a VoidModule, leaving the range only sets m_leftSide for later calls; the
			// position returned now is not clamped.
			if (targetPosition.x > m_positionOffsetXMinMax.y)
			{
				m_leftSide = true;
			}
			if (targetPosition.x < m_positionOffsetXMinMax.x)
			{
				m_leftSide = false;
			}
		}
		return targetPosition;
	}
	public override void UpdateModule()
    {
		// In phase 0, attacks wait until the boss is within 0.5 of its target spot.
		if (m_currentPhase == 0)
        {
			if (Vector2.Distance(GetCurrentTargetLocation(), m_CharacterController.transform.position) > 0.5f)
			{
				return;
			}
		}

        if (m_attackCooldown.IsComplete)
        {
			m_attackCooldown.SetLastUse();
			m_attackTime.SetLastUse();
		}
	}

	private void ChangePhase()
    {
		HealthComponent healthComponent = GetHealthComponent();
		// Cast to float so the ratio is fractional. 50 of 100 gives 0.5 and phase 2, 70 gives
		// phase 1, and 30 gives phase 3.
		float healthPercentage = (float)healthComponent.GetHealth() / healthComponent.GetMaxHealth();
		if (healthPercentage > 0.66f)
        {
			m_currentPhase = 1;
		}
		else if (healthPercentage > 0.33f)
		{
			m_currentPhase = 2;
		}
		else
		{
			m_currentPhase = 3;
		}
	}

	private void Attack()
    {
		// Recovering from a downing takes the place of a normal attack for this event.
		if (m_isDowned)
        {
			m_isDowned = false;

			SpawnCrystals(3);

			ChangeShieldState(true);
			ChangePhase();
			m_currentCrystalsSpawned = 0;
			return;
		}
		switch (m_currentPhase)
		{
			case 0:
				ChangeShieldState(true);
				SpawnCrystals(3);
				m_currentPhase = 1;
				break;
			case 1:
				if (m_currentCrystalsSpawned < m_maxCrystalsPerDowning)
				{
					SpawnCrystals(1);
				}
				// Counted even when the cap stops a crystal from spawning, unlike in phases 2 and
				// 3.
				m_currentCrystalsSpawned++;
				break;
			case 2:
				// An even chance: a crystal while under the cap, otherwise one hornet.
				if (Random.value > 0.5 && m_currentCrystalsSpawned < m_maxCrystalsPerDowning)
				{
					SpawnCrystals(1);
					m_currentCrystalsSpawned++;
					break;
				}
				SpawnHornet(1);
				break;
			case 3:
				if (Random.value > 0.5 && m_currentCrystalsSpawned < m_maxCrystalsPerDowning)
				{
					SpawnCrystals(1);
					m_currentCrystalsSpawned++;
					break;
				}
				SpawnHornet(1);
				break;
			default:
				break;
		}
	}

	private void SpawnHornet(int _numToSpawn)
    {
        for (int i = 0; i < _numToSpawn; i++)
        {
			// Picks a random point within the main camera's view and flattens it to z 0. Hornets
			// spawned here drop no loot.
			Vector3 hornetPos = Camera.main.ViewportToWorldPoint(new Vector2(Random.value, Random.value));
			hornetPos.z = 0;
			Instantiate(m_hornetPrefab, hornetPos, Quaternion.identity).GetComponent<EnemyLoot>().RemoveLootDrops();
		}
    }
	private void SpawnCrystals(int _numToSpawn)
    {
		for (int i = 0; i < _numToSpawn; i++)
        {
			Vector3 crystalPos = transform.position;
			// Picks a random x inside the movement range. The crystal is placed 8 above the Level
			// surface found within 30 below that point; a miss spawns nothing and is not counted.
			crystalPos.x = Random.Range(m_positionOffsetXMinMax.x, m_positionOffsetXMinMax.y);
			RaycastHit hit;
			if (Physics.Raycast(crystalPos, Vector3.down, out hit, 30f, 1 << LayerMask.NameToLayer("Level")))
            {
				crystalPos = hit.point;
				crystalPos.y += 8;
				m_crystalsActive++;
				GameObject crystal = Instantiate(m_crystalSpawn, crystalPos, Quaternion.identity);
				// Each crystal's death calls OnCrystalBreak, which triggers the downing once none
				// are left.
				crystal.GetComponentInChildren<Character>().HasDied.AddListener(OnCrystalBreak);
				crystal.SetActive(true);
			}
		}
    }

	private void OnCrystalBreak()
    {
		m_crystalsActive--;
		if (m_crystalsActive == 0)
        {
			RaycastHit hit;
			// If this ray misses, m_downedYPos keeps its previous value.
			if (Physics.Raycast(transform.position, Vector3.down, out hit, 30f, 1 << LayerMask.NameToLayer("Level")))
            {
				m_downedYPos = hit.point.y + 1.2f;
            }

			m_isDowned = true;
			m_downedTimer.SetLastUse();
			ChangeShieldState(false);

			OnDowned?.Invoke();
		}
    }

	private void ChangeShieldState(bool _shieldActive)
    {
		m_shieldFX.SetActive(_shieldActive);
		// The boss's immunity always matches the shield state.
		m_Enemy.SetImmunity(_shieldActive);
		OnShieldStateChange?.Invoke(_shieldActive);
	}

	public override void FixedUpdateModule()
    {
		if (m_isDowned)
        {
			Downed();
			return;
        }
		// Speed scales with distance: 1.5 from the target gives half speed, and 3 or more gives
		// full speed.
		Vector2 directionToTargetPos = (GetCurrentTargetLocation() - m_CharacterController.transform.position).normalized;
		float distanceFromTarget = Vector2.Distance(GetCurrentTargetLocation(), m_CharacterController.transform.position);
		m_CharacterController.SetLastGoodDirection(new Vector2(m_targetFinder.m_directionToPlayerNormalised.x > 0 ? 1 : -1, 0));
		m_CharacterController.DefaultUpdateMovement(directionToTargetPos * Mathf.InverseLerp(0, 3, distanceFromTarget));
	}

    private void Downed()
    {
		// Keeps moving down until at or below m_downedYPos, then zeroes the shake values on this
		// boss's own material instance.
		if (m_CharacterController.transform.position.y > m_downedYPos)
		{
			m_CharacterController.DefaultUpdateMovement(Vector2.down);
			return;
		}
		m_materialInstance.SetFloat("_ShakeUvX", 0);
		m_materialInstance.SetFloat("_ShakeUvY", 0);
	}

    public override bool IsApplicable()
    {
		return true;
    }

    public override string GetSpriteState()
	{
		if (m_isDowned)
        {
			// Getup takes priority once the downed timer ends, then Idle while the boss is still
			// above the floor, otherwise Downed.
			if (m_downedTimer.IsComplete)
            {
				return "Getup";
            }
			if (m_CharacterController.transform.position.y > m_downedYPos)
            {
				return "Idle";
            }
			return "Downed";
        }
		if (!m_attackTime.IsComplete)
        {
			return "Attack";
		}
		return "Move";
	}

	protected override void HandleAnimationEvent(string _message)
	{
		if (_message == "Attack")
		{
			Attack();
		}
	}

	public GameObject GetShieldObject()
    {
		return m_shieldFX;
    }
	public CooldownTimer GetDownedTimer()
	{
		return m_downedTimer;
	}

	public HealthComponent GetHealthComponent()
    {
		return m_CharacterController.GetComponent<HealthComponent>();
	}

	private void OnDrawGizmosSelected()
	{
		if (!Application.isPlaying) { return; }

		Gizmos.DrawWireSphere(GetCurrentTargetLocation(), 0.5f);
	}
}
