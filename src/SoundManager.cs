using UnityEngine;
/// <summary>
/// Responsible for playing music and sfx.
/// Note: currenly not used.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundManager : Singleton<SoundManager>
{
    AudioSource m_musicSource;
    AudioSource m_sfxSource;

    private void Awake()
    {
        m_musicSource = gameObject.AddComponent<AudioSource>();
        m_sfxSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayMusic(AudioClip _music)
    {
        m_musicSource.clip = _music;
        m_musicSource.loop = true;
        m_musicSource.Play();
    }

    /// <summary>
    /// Play one-shot SFX.
    /// </summary>
    /// <param name="_sfx"></param>
    public void PlaySfx(AudioClip _sfx)
    {
        m_sfxSource.PlayOneShot(_sfx);
    }

    public void SetMusicVolume(float _volume)
    {
        m_musicSource.volume = _volume;
    }

    public void SetSfxVolume(float _volume)
    {
        m_sfxSource.volume = _volume;
    }
}
