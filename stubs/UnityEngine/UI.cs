// Plain stand-in for the Unity engine API (UnityEngine.UI, UnityEngine.EventSystems, CanvasGroup), so the game's scripts run without Unity.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        public void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        [System.Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here. Unity's BaseEventData keeps it to expose the
        /// selected object and the current input module.
        /// </summary>
        public BaseEventData(EventSystem _eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem _eventSystem) : base(_eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        static EventSystem s_Current;
        GameObject m_Selected;

        public static EventSystem current { get => s_Current; set => s_Current = value; }
        public GameObject currentSelectedGameObject => m_Selected;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() { Host.OnReset += () => s_Current = null; }

        void OnEnable() { if (s_Current == null) s_Current = this; }
        /// <summary>
        /// Disabling the current system leaves current null even while another is enabled, whereas
        /// Unity falls back to the next enabled EventSystem.
        /// </summary>
        void OnDisable() { if (s_Current == this) s_Current = null; }

        // Like Unity: the old selection gets OnDeselect, then the new one OnSelect, on its enabled scripts.
        public void SetSelectedGameObject(GameObject _selected)
        {
            if (_selected == m_Selected) return;
            var data = new BaseEventData(this);
            GameObject old = m_Selected;
            m_Selected = _selected;
            if (old != null)
                foreach (MonoBehaviour mb in old.GetComponents<MonoBehaviour>())
                    if (mb is IDeselectHandler h && mb.isActiveAndEnabled) h.OnDeselect(data);
            if (_selected != null)
                foreach (MonoBehaviour mb in _selected.GetComponents<MonoBehaviour>())
                    if (mb is ISelectHandler h && mb.isActiveAndEnabled) h.OnSelect(data);
        }
    }
}
