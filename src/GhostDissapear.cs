/*
 * Fades the enemy in or out when its AI state manager switches state. Modules listed as visible
 * make it appear and modules listed as invisible make it disappear. Each change raises the
 * matching event and tweens the sprite material's "_FadeAmount".
 */
using UnityEngine;
using UnityEngine.Events;

public class GhostDissapear : MonoBehaviour
{
    public UnityEvent OnAppear;
    public UnityEvent OnDissappear;

    private EnemyAIStateManager m_stateManager;

    [SerializeField] private EnemyAIModule[] m_visibleModules;

    [SerializeField] private EnemyAIModule[] m_invisibleModules;

    private Material m_materialInstance;

    private void Awake()
    {
        m_stateManager = GetComponent<EnemyAIStateManager>();
        m_stateManager.OnStateChanged.AddListener(StateChanged);
        m_materialInstance = GetComponent<Enemy>().GetSpriteRenderer().material;
    }

    private void StateChanged(EnemyAIModule _newState)
    {
        // Visible modules are checked first, so a module in both lists counts as visible. A state
        // in neither list leaves visibility unchanged.
        foreach (EnemyAIModule visibleModule in m_visibleModules)
        {
            if (_newState == visibleModule)
            {
                ChangeVisibility(true);
                return;
            }
        }
        foreach (EnemyAIModule invisibleModule in m_invisibleModules)
        {
            if (_newState == invisibleModule)
            {
                ChangeVisibility(false);
                return;
            }
        }
    }

    private void ChangeVisibility(bool _visible)
    {
        if (_visible)
        {
            OnAppear?.Invoke();
        }
        if (!_visible)
        {
            OnDissappear?.Invoke();
        }
        // Cancels any running fade on this object so two tweens never write the value together.
        // The new tween starts from its endpoint rather than the current value, so reversing
        // mid-fade snaps first.
        LeanTween.cancel(gameObject);
        // Appearing tweens 1 to 0 and disappearing tweens 0 to 1, each over 0.5 s.
        LeanTween.value(gameObject, (float val) => 
        { 
            m_materialInstance.SetFloat("_FadeAmount", val); 
        }, _visible ? 1 : 0, _visible ? 0 : 1, 0.5f);
    }
}
