using UnityEngine;

[CreateAssetMenu(fileName = "SoundEffect", menuName = "ScriptableObjects/Audio/SoundEffect", order = 1)]
public class SO_SoundEffect : ScriptableObject
{
    [SerializeField] private AudioClip[] m_clips;
    [SerializeField] private float m_volume = 1f;
    [SerializeField] private Vector2 m_pitchRange = Vector2.one;

    /// <summary>
    /// Plays a random clip through _source, or through a new AudioSource object when none is given.
    /// A one-shot source is destroyed when its clip ends; otherwise the clip loops until stopped.
    /// </summary>
    /// <returns> The source that plays the clip. </returns>
    public AudioSource Play(AudioSource _source = null, bool _oneShot = true)
    {
        if (_source == null)
        {
            _source = new GameObject("SFX_" + name).AddComponent<AudioSource>();
        }

        _source.clip = m_clips.GetRandom();
        _source.volume = m_volume;
        _source.pitch = Random.Range(m_pitchRange.x, m_pitchRange.y);
        _source.loop = !_oneShot;
        _source.Play();

        if (_oneShot)
        {
            Destroy(_source.gameObject, _source.clip.length / _source.pitch);
        }
        return _source;
    }

    /// <summary>
    /// Plays even while AudioListener.pause is set, e.g. in the pause menu.
    /// </summary>
    public AudioSource PlayIgnoringListenerPause()
    {
        AudioSource source = new GameObject("SFX_" + name).AddComponent<AudioSource>();
        source.ignoreListenerPause = true;
        return Play(source);
    }
}
