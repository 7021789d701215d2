/*
 * A ScriptableObject asset, made from the editor's Create menu, that holds the list of modal kind
 * to prefab pairings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MetaMask.Unity.Samples
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Modal Prefab", menuName = "MetaMask/Samples/Modal Prefab")]
    public class ModalPrefabs : ScriptableObject
    {
        [SerializeField] public List<ModalPrefabData> modalPrefabs;
    }
}
