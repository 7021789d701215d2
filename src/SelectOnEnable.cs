/*
 * Selects this object's Selectable every time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectOnEnable : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<Selectable>().Select();
    }
}
