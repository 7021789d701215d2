/*
 * Subclasses plug in through two hooks: UpdateController runs after input is read and before a
 * module is chosen, and DefaultUpdateMovement runs only on steps when no module is running. Update
 * passes per-frame work to the current module. The sprite state comes from the running module, or
 * else from the subclass default.
 */
using UnityEngine;

/// <summary>
/// The player's side of EnemyAIControllerBase: each fixed step it refreshes the collider's
/// context, reads input, lets the manager pick a module and runs it, or the default movement.
/// </summary>
public abstract class CharacterControllerBase : MonoBehaviour
{
    [SerializeField]
    protected ControlledCollider m_ControlledCollider;

    [SerializeField]
    protected AbilityModuleManager m_AbilityModuleManager;

    protected PlayerInput m_PlayerInput;

    void Awake()
    {
        // Takes the first PlayerInput in the scene. FixedUpdate calls it directly, so the scene
        // needs one.
        m_PlayerInput = FindObjectOfType<PlayerInput>();
        // This runs in Awake, so every module is initialised before the first fixed step selects
        // one.
        m_AbilityModuleManager.InitAllModules(this);
    }

    private void FixedUpdate()
    {
        m_ControlledCollider.UpdateContextInfo();
        // This is read here so this step's input is current for UpdateController and module
        // selection. PlayerInput ignores a second read in the same step.
        m_PlayerInput.FixedUpdate();
        UpdateController();

        // Selection happens after UpdateController, so modules see state the subclass cached this
        // step.
        m_AbilityModuleManager.UpdateBestApplicableModule();
        if (m_AbilityModuleManager.IsAbilityModuleRunning())
        {
            m_AbilityModuleManager.FixedUpdateCurrentModule();
        }
        else
        {
            DefaultUpdateMovement();
        }
    }

    void Update()
    {
        m_AbilityModuleManager.UpdateCurrentModule();
    }

    protected virtual void UpdateController() { }

    protected virtual void DefaultUpdateMovement() { }

    public ControlledCollider GetCollider()
    {
        return m_ControlledCollider;
    }

    public AbilityModuleManager GetAbilityModuleManager()
    {
        return m_AbilityModuleManager;
    }

    public string GetCurrentSpriteState()
    {
        // With no current module the subclass default is used; this base version returns an empty
        // string.
        if (m_AbilityModuleManager.GetCurrentModule() != null)
        {
            return m_AbilityModuleManager.GetCurrentModule().GetSpriteState();
        }
        return GetCurrentSpriteStateForDefault();
    }

    protected virtual string GetCurrentSpriteStateForDefault()
    {
        return "";
    }
}
