using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sits on the enemy's sprite under its controller: plays the controller's sprite state, faces the
/// sprite along its movement and passes on the animation clips' events.
/// </summary>
public class EnemyAISpriteAnimator : MonoBehaviour
{
    [HideInInspector] public UnityEvent<string> AnimationEvent = new UnityEvent<string>();

    private EnemyAIControllerBase m_characterController;
    private Animator m_animator;
    private string m_currentState;

    private void Awake()
    {
        m_characterController = GetComponentInParent<EnemyAIControllerBase>();
        m_animator = GetComponent<Animator>();
    }

    private void Update()
    {
        string spriteState = m_characterController.GetCurrentSpriteState();
        if (spriteState != m_currentState)
        {
            m_currentState = spriteState;
            m_animator.Play(spriteState);
        }

        // A positive x scale faces right, a negative one left, as for the player's sprite.
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (m_characterController.GetLastGoodVelocityDirection().x < 0 ? -1 : 1);
        transform.localScale = scale;
    }

    /// <summary>
    /// Called by the animation clips with their message.
    /// </summary>
    public void SendAnimationEvent(string _message)
    {
        AnimationEvent?.Invoke(_message);
    }

    public bool HasState(string _stateName)
    {
        return m_animator.HasState(0, Animator.StringToHash(_stateName));
    }

    public float GetZScale()
    {
        return transform.localScale.x;
    }
}
