/*
 * Slides the camera once on Start from where it was placed, moving it by m_offset over m_time
 * seconds with the chosen easing.
 */
using UnityEngine;

public class MainMenuCam : MonoBehaviour
{
    [SerializeField] private float m_time;
    [SerializeField] private Vector3 m_offset;
    [SerializeField] private LeanTweenType m_easeType;

    private void Start()
    {
        LeanTween.move(gameObject, transform.position + m_offset, m_time).setEase(m_easeType);
    }
}
