using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// On the player's sprite, under the character controller. Plays the controller's current sprite
/// state on the Animator of this object, faces the sprite by the sign of its x scale, and passes
/// the clips' animation events on through AnimationEvent.
/// </summary>
public class SpriteAnimator : MonoBehaviour
{
    [HideInInspector] public UnityEvent<string> AnimationEvent = new UnityEvent<string>();

    private GroundedCharacterController m_CharacterController;
    private Animator m_Animator;
    private string m_CurrentState = "";
    private bool m_ZScalingLocked;

    private void Awake()
    {
        m_CharacterController = GetComponentInParent<GroundedCharacterController>();
        m_Animator = GetComponent<Animator>();
    }

    private void Update()
    {
        string state = m_CharacterController.GetCurrentSpriteState();
        if (state != m_CurrentState)
        {
            StartAnimation(state);
        }
        UpdateZScale(m_CharacterController.GetLastGoodInputDirection().x);
    }

    /// <summary>
    /// Called by the animation clips' events with their message.
    /// </summary>
    public void SendAnimationEvent(string _message)
    {
        AnimationEvent.Invoke(_message);
    }

    public void StartAnimation(string _name)
    {
        m_CurrentState = _name;
        m_Animator.Play(_name);
    }

    /// <summary>
    /// Faces right for a positive direction, left otherwise; ignored while locked.
    /// </summary>
    public void UpdateZScale(float _direction)
    {
        if (m_ZScalingLocked)
        {
            return;
        }
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (_direction > 0 ? 1 : -1);
        transform.localScale = scale;
    }

    public void LockZScaling(bool _lock)
    {
        m_ZScalingLocked = _lock;
    }
}
