/*
 * Abstract base for enemy movement that connects a ControlledCollider to an EnemyAIStateManager of
 * modules. Awake requires the collider and initialises the modules with this controller. Each
 * unlocked fixed step refreshes collider context, runs the subclass hook and records a facing
 * direction. The manager then picks, updates and post-processes modules. Update only runs the
 * current module's per-frame update. Sprite state and visual up come from the current module, else
 * from defaults.
 */
using UnityEngine;

public abstract class EnemyAIControllerBase : MonoBehaviour
{
    protected bool m_MovementIsLocked = false;
    /// <summary>
    /// The facing starts at right, then holds the normalized velocity from the last step whose
    /// horizontal speed was at least 0.9.
    /// </summary>
    protected Vector2 m_LastGoodVelocityDirection = Vector2.right;

    [SerializeField]
    protected ControlledCollider m_ControlledCollider;

    [SerializeField]
    protected EnemyAIStateManager m_EnemyStateManager;

    void Awake()
    {
        // Without a collider, modules are never initialised and FixedUpdate returns at once for
        // this enemy.
        if (m_ControlledCollider == null)
        {
            Debug.LogError("Controlled collider not set up");
            return;
        }
        if (m_EnemyStateManager != null)
        {
            m_EnemyStateManager.InitAllModules(this);
        }
    }

    private void FixedUpdate()
    {
        if(m_ControlledCollider == null)
        {
            return;
        }

        //Move Logic
        if (IsMovementLocked())
        {
            // While locked, the whole fixed step is skipped, including module selection. Update
            // still runs the current module each frame.
            return;
        }
        // Context is refreshed before UpdateController and module selection, so both see this
        // step's collider state.
        m_ControlledCollider.UpdateContextInfo();
        UpdateController();

        UpdateLastGoodDirection();

        // Current Movement State Management
        if (m_EnemyStateManager != null)
        {
            // The order is: pick the best module, update the inactive ones, fixed-update the
            // current one only while an ability module runs, then post-process the selection.
            m_EnemyStateManager.UpdateBestApplicableModule();
            m_EnemyStateManager.UpdateInactiveModules();
            if (m_EnemyStateManager.IsAbilityModuleRunning())
            {
                m_EnemyStateManager.FixedUpdateCurrentModule();
            }

            m_EnemyStateManager.PostFixedUpdateModuleSelection();
        }
    }
    
    private void UpdateLastGoodDirection()
    {
        // For example, velocity (1.5,2) passes since |x| ≥ 0.9 and stores (0.6,0.8). Velocity
        // (0.5,3) leaves the stored direction as it was.
        if (Mathf.Abs(this.GetCollider().GetVelocity().x) >= 0.9f)
        {
            m_LastGoodVelocityDirection = this.GetCollider().GetVelocity().normalized;
        }
    }

    void Update()
    {
        if (m_EnemyStateManager != null)
        {
            m_EnemyStateManager.UpdateCurrentModule();
        }
    }

    protected virtual void UpdateController() { }

    public virtual void DefaultUpdateMovement(Vector2 _direction) { }

    public ControlledCollider GetCollider()
    {
        return m_ControlledCollider;
    }

    public EnemyAIStateManager GetStateManager()
    {
        return m_EnemyStateManager;
    }

    public void SetPosition(Vector3 a_Position)
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.SetPosition(a_Position);
            // Context is refreshed right after the teleport, so queries before the next fixed step
            // see the new position.
            m_ControlledCollider.UpdateContextInfo();
        }
    }

    public void SetRotation(Quaternion a_Rotation)
    {
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.SetRotation(a_Rotation);
            m_ControlledCollider.UpdateContextInfo();
        }
    }

    public void LockMovement(bool a_Lock)
    {
        // Only FixedUpdate reads this flag.
        m_MovementIsLocked = a_Lock;
    }
    public bool IsMovementLocked()
    {
        return m_MovementIsLocked;
    }

    public void SpawnAndResetAtPosition(Vector3 a_Position)
    {
        //respawns the character at a given world position, clearing velocity and exiting any active modules
        if (m_EnemyStateManager != null)
        {
            // Modules are exited before the velocity is cleared and the collider is moved.
            m_EnemyStateManager.ForceExitModules();
        }
        if (m_ControlledCollider != null)
        {
            m_ControlledCollider.SetVelocity(Vector2.zero);
            m_ControlledCollider.SetPosition(a_Position);
            m_ControlledCollider.UpdateContextInfo();
            m_ControlledCollider.ClearColPoints(); //this cleans history to prevent contextual queries last frame causing issues despite having been reset here
        }
    }

    public string GetCurrentSpriteState()
    {
        if (m_EnemyStateManager != null && m_EnemyStateManager.GetCurrentModule() != null)
        {
            return m_EnemyStateManager.GetCurrentModule().GetSpriteState();
        }
        return GetCurrentSpriteStateForDefault();
    }

    public Vector2 GetCurrentVisualUp()
    {
        if (m_EnemyStateManager != null && m_EnemyStateManager.GetCurrentModule() != null)
        {
            return m_EnemyStateManager.GetCurrentModule().GetCurrentVisualUp();
        }
        return Vector2.up;
    }

    public Vector2 GetLastGoodVelocityDirection()
    {
        return m_LastGoodVelocityDirection;
    }

    public Vector2 SetLastGoodDirection(Vector2 direction)      
    {
        // The assignment's value is returned. Unlike UpdateLastGoodDirection, there is no
        // normalization or speed check.
        return m_LastGoodVelocityDirection = direction;
    }

    protected virtual string GetCurrentSpriteStateForDefault()
    {
        // The empty default is used whenever no module is current and a subclass does not override
        // it.
        return "";
    }

}
