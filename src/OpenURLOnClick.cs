/*
 * Wires the required Button so each click opens m_url through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OpenURLOnClick : MonoBehaviour
{
    [SerializeField] private string m_url;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OpenURLInBrowser);
    }
    public void OpenURLInBrowser()
    {
        Application.OpenURL(m_url);
    }
}
