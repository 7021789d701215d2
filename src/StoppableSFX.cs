using UnityEngine;
/// <summary>
/// Poorly named but required a SFX that could be stopped mid playback.
/// This is used for a Spark sound on the plasma pistol.
/// </summary>
public class StoppableSFX : MonoBehaviour
{
    [SerializeField] SO_SoundEffect m_SFX;
    AudioSource m_playingSFX;

    public void PlaySFX()
    {
        m_playingSFX = m_SFX.Play(null, false);
    }

    public void StopSFX()
    {
        m_playingSFX.Stop();
    }
}
