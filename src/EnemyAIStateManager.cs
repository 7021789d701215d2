/*
 * Holds the AI modules found on m_ModuleObject and decides which single one runs. InitAllModules
 * must run first, because UpdateInactiveModules and GetBestApplicableModule index the module array
 * without a null check. UpdateBestApplicableModule ends the current module when it stops applying
 * or is locked, then switches through SetNewModule to the highest-priority applicable unlocked
 * module, and SetNewModule raises OnStateChanged. PostFixedUpdateModuleSelection wraps that
 * selection and rebuilds the collider's collision points when the active module changes.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyAIStateManager : MonoBehaviour
{
    [SerializeField] private Transform m_ModuleObject;
    [HideInInspector]
    public UnityEvent<EnemyAIModule> OnStateChanged;

    /// <summary>
    /// Filled by GetComponents, so the order follows the component order on m_ModuleObject, which
    /// also breaks priority ties.
    /// </summary>
    private EnemyAIModule[] m_AbilityModules;
    private EnemyAIModule m_CurrentlyUsedModule;
    private EnemyAIControllerBase m_EnemyController;

    public bool IsAbilityModuleRunning()
    {
        return m_CurrentlyUsedModule != null;
    }
    public EnemyAIModule GetCurrentModule()
    {
        return m_CurrentlyUsedModule;
    }
    public EnemyAIModule GetModuleWithName(string a_Name)
    {
        // Returns null before InitAllModules has run or when no module carries the name; with
        // duplicate names, the first match wins.
        if (m_AbilityModules == null)
        {
            return null;
        }
        for(int i = 0; i < m_AbilityModules.Length; i++)
        {
            if(m_AbilityModules[i].GetName() == a_Name)
            {
                return m_AbilityModules[i];
            }
        }
        return null;
    }
    public void ApplyAbilityUnlockList(AbilityUnlockList a_List)
    {
        for(int i = 0; i < a_List.m_List.Length; i++)
        {
            EnemyAIModule module = GetModuleWithName(a_List.m_List[i].m_AbilityName);

            if(module != null)
            {
                // Unlocking an idle module resets it; locking the running module lets the next
                // selection end it, provided CanEnd allows.
                module.SetLocked(a_List.m_List[i].m_Lock);
            }
            else
            {
                Debug.Log("Trying to unlock module with name " + a_List.m_List[i].m_AbilityName + " but this ability cannot be found on the character");
            }
        }
    }
    public void InitAllModules(EnemyAIControllerBase a_EnemyController)
    {
        m_EnemyController = a_EnemyController;
        // The array is assigned before any InitModule call, so modules can look up their siblings
        // by name during their own init.
        m_AbilityModules = m_ModuleObject.GetComponents<EnemyAIModule>();

        foreach (EnemyAIModule module in m_AbilityModules)
        {
            module.InitModule(a_EnemyController);
        }
    }

    public void UpdateBestApplicableModule()
    {
        if (m_CurrentlyUsedModule != null)
        {
            // A module that no longer applies or has been locked is ended only if CanEnd allows
            // it; otherwise it keeps running.
            if (!m_CurrentlyUsedModule.IsApplicable() || m_CurrentlyUsedModule.IsLocked())
            {
                if (m_CurrentlyUsedModule.CanEnd())
                {
                    m_CurrentlyUsedModule.EndModule();
                    // Clearing here does not raise OnStateChanged; the event fires only if
                    // SetNewModule switches afterwards.
                    m_CurrentlyUsedModule = null;
                }
            }
        }

        EnemyAIModule moduleToSwitch = GetBestApplicableModule();

        if (moduleToSwitch == null)
        {
            return;
        }
        // A module that refuses to end can still be pre-empted by a candidate with priority 100 or
        // more; a priority of 50 waits, while 120 takes over.
        if (m_CurrentlyUsedModule != null && moduleToSwitch != m_CurrentlyUsedModule && !m_CurrentlyUsedModule.CanEnd() && moduleToSwitch.GetPriority() < 100)
        {
            return;
        }
        SetNewModule(moduleToSwitch);
    }

    public void UpdateInactiveModules()
    {
        for (int i = 0; i < m_AbilityModules.Length; i++)
        {
            if (!m_AbilityModules[i].GetIsActive())
            {
                m_AbilityModules[i].InactiveUpdateModule();
            }
        }
    }

    public void FixedUpdateCurrentModule()
    {
        if (m_CurrentlyUsedModule != null)
        {
            m_CurrentlyUsedModule.FixedUpdateModule();
            // The moving collision point is refreshed after every fixed update of the running
            // module.
            m_CurrentlyUsedModule.PlaceMovingColPoint();
        }
    }

    public void UpdateCurrentModule()
    {
        if (m_CurrentlyUsedModule != null)
        {
            m_CurrentlyUsedModule.UpdateModule();
        }
    }

    /// <summary>
    /// Update Living Moving Colision Point to reflect the given Module
    /// </summary>
    public void PostFixedUpdateModuleSelection()
    {
        EnemyAIModule prevModule = GetCurrentModule();
        
        UpdateBestApplicableModule();

        EnemyAIModule module = GetCurrentModule();


        // Only a change to a non-null module rebuilds the collision points; ending with no module
        // left keeps the old points.
        if (prevModule != module && module != null)
        {
            m_EnemyController.GetCollider().ClearColPoints();
            module.PlaceMovingColPoint();
        }


    }

    public void ForceExitModules()
    {
        if (m_CurrentlyUsedModule != null)
        {
            // Ends the module without checking CanEnd and without invoking OnStateChanged.
            m_CurrentlyUsedModule.EndModule();
            m_CurrentlyUsedModule = null;
        }
    }

    private void SetNewModule(EnemyAIModule a_Module)
    {
        // Selecting the module that is already running neither restarts it nor raises the event.
        if (a_Module == m_CurrentlyUsedModule)
        {
            return;
        }
        if (m_CurrentlyUsedModule != null)
        {
            m_CurrentlyUsedModule.EndModule();
        }
        if (a_Module != null)
        {
            a_Module.StartModule();
        }
        m_CurrentlyUsedModule = a_Module;
        OnStateChanged?.Invoke(a_Module);
    }
    private EnemyAIModule GetBestApplicableModule()
    {
        int maxPriority = int.MinValue;
        EnemyAIModule newBestModule = null;
        for (int i = 0; i < m_AbilityModules.Length; i++)
        {
            // Strict greater-than keeps the earliest module among equal priorities; locked or
            // inapplicable modules are skipped, and null comes back if none qualify.
            if (m_AbilityModules[i].GetPriority() > maxPriority && !m_AbilityModules[i].IsLocked() && m_AbilityModules[i].IsApplicable())
            {
                newBestModule = m_AbilityModules[i];
                maxPriority = m_AbilityModules[i].GetPriority();
            }
        }
        return newBestModule;
    }
}
