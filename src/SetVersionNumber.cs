/*
 * Shows Application.version in this object's TextMeshProUGUI label on Awake.
 */
using UnityEngine;

using TMPro;

public class SetVersionNumber : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<TextMeshProUGUI>().text = Application.version;
    }
}
