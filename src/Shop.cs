using UnityEngine;

public class Shop : MonoBehaviour
{
    [SerializeField] private GameObject m_shopUI;

    public void Show()
    {
        m_shopUI.SetActive(true);
    }

    public void Hide()
    {
        m_shopUI.SetActive(false);
    }
}
