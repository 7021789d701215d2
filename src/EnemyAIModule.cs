/*
 * Base behaviour for one AI state. The state manager initialises each module with the controller
 * and polls IsApplicable, IsLocked, CanEnd and priority to choose one active module. It calls
 * StartModule and EndModule on switches and forwards fixed, frame and inactive updates. InitModule
 * caches the collider, sprite animator and Enemy from the controller and subscribes to the
 * animator's animation events. Messages reach HandleAnimationEvent and the inspector-configured
 * event table only while the module is active, and since the base IsApplicable returns false, only
 * overriding subclasses can be selected.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemyAIModule : MonoBehaviour
{
    /// <summary>
    /// The state manager uses this as the lookup key, so it must match the strings other modules
    /// pass to GetModuleWithName.
    /// </summary>
    [SerializeField] private string m_ModuleName = "";
    /// <summary>
    /// The higher value wins during selection; a value of 100 or more can also pre-empt a running
    /// module whose CanEnd returns false.
    /// </summary>
    [SerializeField] private int m_Priority;
    [SerializeField] private ModuleEvent[] m_animationEvents;
    [System.Serializable]
    protected class ModuleEvent
    {
        public string m_eventMessage;
        public UnityEngine.Events.UnityEvent m_event;
        
    }

    protected bool m_IsActive;
    protected bool m_IsLocked;

    protected Enemy m_Enemy;
    protected EnemyAIControllerBase m_CharacterController;
    protected ControlledCapsuleCollider m_ControlledCollider;
    protected EnemyAISpriteAnimator m_SpriteAnimator;

    private Dictionary<string, UnityEngine.Events.UnityEvent> m_animationEventDict = new Dictionary<string, UnityEngine.Events.UnityEvent>();

    private void Reset()
    {
        // Strips "Module" from the type name, so AITargetFinderModule becomes AITargetFinder, the
        // name the aggro module looks up.
        m_ModuleName = GetType().Name.Replace("Module", "");
    }

    public virtual void InitModule(EnemyAIControllerBase a_CharacterControllerBase)
    {
        // A null controller only logs, leaving every cached reference and the event table unset.
        if (a_CharacterControllerBase == null)
        {
            Debug.LogError("Character controller not found for " + GetName() + "!");
            return;
        }

        ResetState();
        m_CharacterController = a_CharacterControllerBase;
        m_ControlledCollider = a_CharacterControllerBase.GetCollider() as ControlledCapsuleCollider;
        m_SpriteAnimator = m_CharacterController.GetComponentInChildren<EnemyAISpriteAnimator>();
        m_Enemy = m_CharacterController.GetComponent<Enemy>();
        m_SpriteAnimator.AnimationEvent.AddListener(this.ReceiveAnimationEvent);

        foreach (var e in m_animationEvents) 
        {
            // Dictionary.Add throws on a repeated key, so each event message in the array must be
            // unique.
            m_animationEventDict.Add(e.m_eventMessage, e.m_event);
        }
    }
    public bool IsLocked()
    {
        return m_IsLocked;
    }
    public void SetLocked(bool a_Locked)
    {
        m_IsLocked = a_Locked;

        // Unlocking resets an idle module; a running module stays active.
        if (!a_Locked && !m_IsActive)
            ResetState();
    }

    protected virtual void ResetState()
    {
        m_IsActive = false;
    }
    public void StartModule()
    {
        // The flag is set before the subclass hook runs, so StartModuleImpl already sees the
        // module as active.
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

    private void ReceiveAnimationEvent(string _message)
    {
        // Animation events arrive at every subscribed module, so inactive ones drop them here.
        if (!m_IsActive)
            return;
        
        HandleAnimationEvent(_message);
        HandleExtraAnimationEvents(_message);
    }

    /// <summary>
    /// Point instead of specific module to derive from.
    /// Also possible to add events on scene by using serialized fields.
    /// </summary>
    protected virtual void HandleAnimationEvent(string _message)
    {

    }
    private void HandleExtraAnimationEvents(string _message) 
    {
        if (!m_animationEventDict.ContainsKey(_message))
        {
            return;
        }
        
        // A configured message with no event assigned is skipped by the null check.
        m_animationEventDict[_message]?.Invoke();
    }
    public virtual void FixedUpdateModule()
    {
    }
    public virtual void UpdateModule()
    {
    }
    public virtual void InactiveUpdateModule()
    {
    }
    public virtual void PlaceMovingColPoint()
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
    public virtual Vector2 GetCurrentVisualUp()
    {
        return Vector2.up;
    }
}
