/*
 * Each time the object is enabled, grows the TextMeshPro font size from 0 to 26 over m_time
 * seconds with the chosen LeanTween ease. The tween passes each intermediate value to
 * UpdateFontSize.
 */
using TMPro;
using UnityEngine;

public class IncreaseOnEnable : MonoBehaviour
{
    [SerializeField] private float m_time;
    [SerializeField] private LeanTweenType m_tweenType;

    void OnEnable()
    {
        GetComponent<TextMeshProUGUI>().fontSize = 0;
        LeanTween.value(gameObject, UpdateFontSize, 0, 26, m_time).setEase(m_tweenType);
    }

    private void UpdateFontSize(float size)
    {
        GetComponent<TextMeshProUGUI>().fontSize = size;
    }
}
