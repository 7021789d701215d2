/*
 * Plays slash particles in response to sprite animation events. Awake subscribes to the animator
 * and records each slash's starting local position and scale. On an event, every slash whose event
 * name matches is mirrored to the sprite's facing and emits one particle. ChangeEffectColour
 * recolours all slashes, but only for SO_SwordDefault weapons.
 */
using UnityEngine;

public class SwordEffects : MonoBehaviour
{
    [SerializeField]
    private SpriteAnimator m_spriteAnimator;
    [SerializeField]
    private GroundedCharacterController m_characterController;
    [SerializeField]
    private Transform m_spriteTransform;
    [SerializeField]
    private SlashEffect[] m_slashEffects;

    void Awake()
    {
        m_spriteAnimator.AnimationEvent.AddListener(PlayEffect);

        foreach (var slash in m_slashEffects)
        {
            slash.Init();

        }
    }

    void PlayEffect(string _eventName)
    {
        // Facing comes from the sprite's x scale; zero counts as left.
        float multiplier = m_spriteTransform.localScale.x > 0 ? 1 : -1;


        foreach (var slash in m_slashEffects)
        {
            if (slash.m_animationEvent == _eventName)
            {
                slash.PlayEffect(multiplier);
            }
        }
    }

    public void ChangeEffectColour(SO_WeaponBase _weapon)
    {
        // Any other weapon type leaves the current colours unchanged.
        if (!(_weapon is SO_SwordDefault)) return;

        foreach (var slash in m_slashEffects)
        {
            slash.ChangeColour((_weapon as SO_SwordDefault).GetEffectColor());
        }
    }

    [System.Serializable]
    public class SlashEffect
    {
        public ParticleSystem m_particleSystem;

        public string m_animationEvent;

        [HideInInspector]
        public Vector3 m_startPos;
        [HideInInspector]
        public Vector3 m_startScale;

        public void Init()
        {
            // Stored once so mirroring always starts from the authored values, not the last
            // flipped ones.
            m_startPos = m_particleSystem.transform.localPosition;
            m_startScale = m_particleSystem.transform.localScale;
        }
        
        public void PlayEffect(float directionMultiplier)
        {
            // A multiplier of -1 mirrors x: an authored x of 0.5 becomes -0.5, and the x scale is
            // negated.
            m_particleSystem.transform.localPosition = new Vector3(directionMultiplier * m_startPos.x, m_startPos.y, m_startPos.z);
            m_particleSystem.transform.localScale = new Vector3(directionMultiplier * m_startScale.x, m_startScale.y, m_startScale.z);

            m_particleSystem.Emit(1);
        }

        public void ChangeColour(Color _color)
        {
            ParticleSystem.MainModule module;

            module = m_particleSystem.main;
            // MainModule writes go straight to the particle system, so the copy needs no assigning
            // back.
            module.startColor = _color;
        }

    }
}
