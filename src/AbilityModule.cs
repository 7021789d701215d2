/*
 * Holds the shared life cycle of a player ability. InitModule resets the state, stores the
 * controller and looks up the scene's PlayerInput, and the input helpers then read through that
 * PlayerInput. StartModule and EndModule set m_IsActive and then call the subclass hooks. Because
 * the base IsApplicable always answers false, only subclasses that override it can be chosen to
 * run.
 */
using UnityEngine;

/// <summary>
/// Base for the player's abilities. The AbilityModuleManager runs the single highest-priority module
/// that is unlocked and applicable; input comes from the scene's PlayerInput.
/// </summary>
public class AbilityModule : MonoBehaviour
{
    /// <summary>
    /// Compared by the manager's GetModuleWithName and returned by GetSpriteState by default, so
    /// renaming a module affects both lookups.
    /// </summary>
    [SerializeField] private string m_ModuleName = "";
    [SerializeField] private int m_Priority;
    /// <summary>
    /// The key looked up in PlayerInput by AbilityInputJustPressed; a name PlayerInput doesn't know
    /// makes that check false.
    /// </summary>
    [SerializeField] protected string m_InputString = "";

    protected bool m_IsActive;
    protected bool m_IsLocked;

    protected CharacterControllerBase m_CharacterControllerBase;
    private PlayerInput m_PlayerInput;

    private void Reset()
    {
        // Editor default, as for the enemy modules: RollModule becomes Roll.
        m_ModuleName = GetType().Name.Replace("Module", "");
    }

    /// <summary>
    /// Must run before any input helper: m_PlayerInput is only set here, from the first PlayerInput
    /// that FindObjectOfType returns.
    /// </summary>
    public virtual void InitModule(CharacterControllerBase a_CharacterControllerBase)
    {
        ResetState();
        m_CharacterControllerBase = a_CharacterControllerBase;
        m_PlayerInput = FindObjectOfType<PlayerInput>();
    }

    public void SetInputString(string _inputString)
    {
        m_InputString = _inputString;
    }

    protected bool DoesInputExist(string _name)
    {
        return m_PlayerInput.DoesInputExist(_name);
    }

    protected ButtonInput GetButtonInput(string _name)
    {
        return m_PlayerInput.GetButton(_name);
    }

    protected DirectionInput GetDirInput(string _name)
    {
        return m_PlayerInput.GetDirInput(_name);
    }

    /// <summary>
    /// True on the step this module's own button was pressed.
    /// </summary>
    protected bool AbilityInputJustPressed()
    {
        // The existence check comes first, so an unknown input name yields false without calling
        // GetButton.
        return DoesInputExist(m_InputString) && GetButtonInput(m_InputString).m_WasJustPressed;
    }

    public bool IsLocked()
    {
        return m_IsLocked;
    }

    /// <summary>
    /// Unlocking an idle module resets it. Locking never ends a running module here; the manager
    /// ends it through CanEnd.
    /// </summary>
    public void SetLocked(bool a_Locked)
    {
        m_IsLocked = a_Locked;
        if (!a_Locked && !m_IsActive)
            ResetState();
    }

    /// <summary>
    /// Overrides should clear their own fields and keep this base call so m_IsActive ends up false.
    /// </summary>
    protected virtual void ResetState()
    {
        m_IsActive = false;
    }

    /// <summary>
    /// The flag is set before the hook, so StartModuleImpl already sees GetIsActive as true.
    /// </summary>
    public void StartModule()
    {
        m_IsActive = true;
        StartModuleImpl();
    }

    public void EndModule()
    {
        m_IsActive = false;
        EndModuleImpl();
    }

    protected virtual void StartModuleImpl()
    {
    }

    protected virtual void EndModuleImpl()
    {
    }

    public virtual void FixedUpdateModule()
    {
    }

    public virtual void UpdateModule()
    {
    }

    public virtual bool IsApplicable()
    {
        return false;
    }

    public virtual bool CanEnd()
    {
        return true;
    }

    public bool GetIsActive()
    {
        return m_IsActive;
    }

    public int GetPriority()
    {
        return m_Priority;
    }

    public string GetName()
    {
        return m_ModuleName;
    }

    public virtual string GetSpriteState()
    {
        return m_ModuleName;
    }
}
