/*
 * Scale(true) tweens the object to m_scaleTo times unit scale, Scale(false) back to unit scale.
 */
using UnityEngine;

public class UIAnimScaleUp : MonoBehaviour
{
    [SerializeField] private float m_scaleTo = 1.25f;
    [SerializeField] private float m_scaleTime = 0.2f;
    [SerializeField] private LeanTweenType m_tweenType = LeanTweenType.easeOutExpo;

    public void Scale(bool _up)
    {
        LeanTween.scale(gameObject, _up ? Vector3.one * m_scaleTo : Vector3.one, m_scaleTime).setEase(m_tweenType);
    }

}
