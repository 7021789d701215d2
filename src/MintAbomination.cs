/*
 * Mint collapses the panel's width to zero and tweens it open to 500 units, keeping its height.
 * When the tween finishes, OnComplete raises m_onComplete, and 3 s of scaled time later m_title is
 * activated.
 */
using UnityEngine;

public class MintAbomination : MonoBehaviour
{
    [SerializeField] private RectTransform m_panel;
    [SerializeField] private LeanTweenType m_tweenType;
    [SerializeField] private float m_time;
    [SerializeField] private UnityEngine.Events.UnityEvent m_onComplete;

    [SerializeField] private GameObject m_title;

    public void Mint()
    {
        m_panel.sizeDelta = new Vector2(0, m_panel.sizeDelta.y);

        Vector2 panelSize = m_panel.sizeDelta;
        panelSize.x = 500;

        m_panel.LeanSize(panelSize, m_time).setEase(m_tweenType).setOnComplete(OnComplete);
    }

    private void OnComplete()
    {
        m_onComplete?.Invoke();
        // Invoke finds the method by its name string, so renaming EnableTitle requires changing
        // this string too.
        Invoke("EnableTitle", 3f);
    }

    private void EnableTitle()
    {
        m_title.SetActive(true);
    }
}
