/*
 * Plain data for one modal (its kind, header and body text), plus a serializable pairing of a
 * modal kind with a UIModal prefab.
 */
using System;

namespace MetaMask.Unity.Samples
{
    public class ModalData
    {
        public ModalType type;
        public string headerText;
        public string bodyText;

        public enum ModalType
        {
            Base,
            Alert,
            Error,
            Transaction,
        }
    }

    [Serializable]
    public class ModalPrefabData
    {
        public ModalData.ModalType prefabIdentifier;
        public UIModal prefab;
    }
}
