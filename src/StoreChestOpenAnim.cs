/*
 * Plays a chest opening on enable: the chest squashes to 0.8 height over one second while a
 * self-chaining shake repeats with shrinking duration, then springs back to full height and raises
 * OnComplete.
 */
using UnityEngine;
using UnityEngine.Events;
public class StoreChestOpenAnim : MonoBehaviour
{
    public UnityEvent OnComplete;
    public GameObject m_NFTPopup;

    float m_shakeSpeed = 0.2f;
    bool m_shouldShake = true;

    public void PlayAnimation()
    {
        LeanTween.scaleY(gameObject, 0.8f, 1f).setOnComplete(Explode).setEase(LeanTweenType.easeOutQuad);
        LeanTween.rotateZ(gameObject, 1f, m_shakeSpeed).setEase(LeanTweenType.easeShake).setOnComplete(Shake);


        
    }

    private void Shake()
    {
        if (!m_shouldShake) return;

        // Each shake lasts 80% of the last until it reaches 0.07 s or less, e.g. 0.2, 0.16, 0.128,
        // then holds.
        m_shakeSpeed = m_shakeSpeed > 0.07 ? m_shakeSpeed * 0.8f : m_shakeSpeed;

        LeanTween.rotateZ(gameObject, 1f, m_shakeSpeed).setEase(LeanTweenType.easeShake).setOnComplete(Shake);
    }

    private void Explode()
    {
        m_shouldShake = false;
        LeanTween.scaleY(gameObject, 1f, 0.2f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnComplete.Invoke);
    }

    /// <summary>
    /// Restores the shake state and shrinks m_NFTPopup to zero for the next opening.
    /// </summary>
    public void Reset()
    {
        m_shouldShake = true;
        m_shakeSpeed = 0.2f;
        m_NFTPopup.GetComponent<RectTransform>().localScale = Vector3.zero;
    }

    private void OnEnable()
    {
        PlayAnimation();
    }
}
