using UnityEngine;

namespace MetaMask.Unity.Samples
{
    /// <summary>
    /// The script on a modal prefab listed in ModalPrefabs.
    /// </summary>
    public class UIModal : MonoBehaviour
    {
    }
}
