/*
 * Keeps at most one player ability running at a time. InitAllModules gathers the modules under
 * m_ModuleObject and initialises them. After that, each UpdateBestApplicableModule call ends the
 * current module if it stopped applying or became locked and CanEnd allows it, then switches to
 * the highest-priority module that is unlocked and applicable. The Update and FixedUpdate methods
 * forward only to that current module. Until InitAllModules has run, GetModuleWithName returns
 * null, so unlock lists only log.
 */
using UnityEngine;

/// <summary>
/// Owns the player's modules (every AbilityModule on the module object and its children) and keeps
/// at most one running. A WeaponSlot takes part through the weapon module it has equipped.
/// </summary>
public class AbilityModuleManager : MonoBehaviour
{
    /// <summary>
    /// The search root; GetComponentsInChildren also checks this transform itself.
    /// </summary>
    [SerializeField] private Transform m_ModuleObject;

    private AbilityModule[] m_AbilityModules;
    /// <summary>
    /// Null when nothing runs; GetCurrentModule exposes it, and SetNewModule is the only place it
    /// changes to a module.
    /// </summary>
    private AbilityModule m_CurrentlyUsedModule;

    public bool IsAbilityModuleRunning()
    {
        return m_CurrentlyUsedModule != null;
    }

    public AbilityModule GetCurrentModule()
    {
        return m_CurrentlyUsedModule;
    }

    /// <summary>
    /// Linear search that returns the first match in collection order, so a duplicated name
    /// resolves to the module found first.
    /// </summary>
    public AbilityModule GetModuleWithName(string a_Name)
    {
        if (m_AbilityModules == null)
        {
            return null;
        }
        for (int i = 0; i < m_AbilityModules.Length; i++)
        {
            if (m_AbilityModules[i].GetName() == a_Name)
            {
                return m_AbilityModules[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Each entry locks or unlocks by name. Unknown names are logged and skipped, so the rest of
    /// the list still applies.
    /// </summary>
    public void ApplyAbilityUnlockList(AbilityUnlockList a_List)
    {
        for (int i = 0; i < a_List.m_List.Length; i++)
        {
            AbilityModule module = GetModuleWithName(a_List.m_List[i].m_AbilityName);

            if (module != null)
            {
                module.SetLocked(a_List.m_List[i].m_Lock);
            }
            else
            {
                Debug.Log("Trying to unlock module with name " + a_List.m_List[i].m_AbilityName + " but this ability cannot be found on the character");
            }
        }
    }

    public void InitAllModules(CharacterControllerBase a_CharacterController)
    {
        // Without the includeInactive flag, modules on inactive objects are left out.
        m_AbilityModules = m_ModuleObject.GetComponentsInChildren<AbilityModule>();

        foreach (AbilityModule module in m_AbilityModules)
        {
            module.InitModule(a_CharacterController);
        }
    }

    /// <summary>
    /// For example, with a running module that can't end and a best candidate of priority 20,
    /// nothing changes. A candidate of priority 100 switches anyway, and SetNewModule calls
    /// EndModule on the old one.
    /// </summary>
    public void UpdateBestApplicableModule()
    {
        if (m_CurrentlyUsedModule != null)
        {
            // Same rules as the enemy's state manager: a module that is no longer applicable, or
            // is locked, ends only when CanEnd allows it.
            if (!m_CurrentlyUsedModule.IsApplicable() || m_CurrentlyUsedModule.IsLocked())
            {
                if (m_CurrentlyUsedModule.CanEnd())
                {
                    m_CurrentlyUsedModule.EndModule();
                    m_CurrentlyUsedModule = null;
                }
            }
        }

        // This may return the current module itself; SetNewModule then returns without restarting
        // it.
        AbilityModule moduleToSwitch = GetBestApplicableModule();

        if (moduleToSwitch == null)
        {
            return;
        }
        // A module that can't end is pre-empted only by priority 100 or higher.
        if (m_CurrentlyUsedModule != null && moduleToSwitch != m_CurrentlyUsedModule && !m_CurrentlyUsedModule.CanEnd() && moduleToSwitch.GetPriority() < 100)
        {
            return;
        }
        SetNewModule(moduleToSwitch);
    }

    public void FixedUpdateCurrentModule()
    {
        if (m_CurrentlyUsedModule != null)
        {
            m_CurrentlyUsedModule.FixedUpdateModule();
        }
    }

    public void UpdateCurrentModule()
    {
        if (m_CurrentlyUsedModule != null)
        {
            m_CurrentlyUsedModule.UpdateModule();
        }
    }

    private void SetNewModule(AbilityModule a_Module)
    {
        // Reselecting the running module must not call EndModule and StartModule again.
        if (a_Module == m_CurrentlyUsedModule)
        {
            return;
        }
        if (m_CurrentlyUsedModule != null)
        {
            // Ending the old module before starting the new one keeps only one module active.
            m_CurrentlyUsedModule.EndModule();
        }
        a_Module.StartModule();
        m_CurrentlyUsedModule = a_Module;
    }

    private AbilityModule GetBestApplicableModule()
    {
        // Starting at int.MinValue lets any priority win. The strict > keeps the earlier module on
        // ties.
        int maxPriority = int.MinValue;
        AbilityModule newBestModule = null;
        for (int i = 0; i < m_AbilityModules.Length; i++)
        {
            AbilityModule module = m_AbilityModules[i];
            // A locked slot locks its weapon too.
            WeaponSlot slot = module as WeaponSlot;
            // An unlocked slot is replaced by its equipped module, and an empty slot yields null,
            // which is skipped. A locked slot stays itself and fails the IsLocked test below.
            if (slot != null && !slot.IsLocked())
            {
                module = slot.GetEquippedModule();
            }
            if (module != null && module.GetPriority() > maxPriority && !module.IsLocked() && module.IsApplicable())
            {
                newBestModule = module;
                maxPriority = module.GetPriority();
            }
        }
        return newBestModule;
    }
}
