/*
 * Drives ground-pound particles from sprite animation events. The air event flips the air trail to
 * face the last good movement direction and turns on distance-based emission. The stomp event
 * turns the trail off and plays the slam burst.
 */
using UnityEngine;

public class GroundPoundEffects : MonoBehaviour
{
    [SerializeField]
    private GroundedCharacterController m_characterController;
    [SerializeField]
    private SpriteAnimator m_spriteAnimator;
    [SerializeField]
    ParticleSystem m_PSGroundPoundAir;
    [SerializeField]
    ParticleSystem m_PSGroundPoundSlam;

    /// <summary>
    /// Cached module handle; writes through it change the live particle system.
    /// </summary>
    ParticleSystem.EmissionModule m_airEmission;

    void Awake()
    {
        m_spriteAnimator.AnimationEvent.AddListener(PlayEffect);

        m_airEmission = m_PSGroundPoundAir.emission;
        // The trail stays silent until the air event.
        m_airEmission.rateOverDistance = 0.0f;
    }

    void PlayEffect(string effect)
    {
        switch (effect)
        {
            case "GroundPoundAir":
                // An x of zero or less counts as facing left, giving -1.
                float multiplier = m_characterController.GetLastGoodVelocityDirection().x > 0 ? 1 : -1;
                m_PSGroundPoundAir.transform.localScale = new Vector3(multiplier, 1.0f, 1.0f);
                m_PSGroundPoundAir.transform.localPosition = new Vector3(0.4f * multiplier, 1.0f, 1.0f);
                m_airEmission.rateOverDistance = 0.75f;
                break;
            case "GroundPoundStomp":
                m_airEmission.rateOverDistance = 0.0f;
                m_PSGroundPoundSlam.Play(true);
                break;
            default:
                break;
        }
    }
}
