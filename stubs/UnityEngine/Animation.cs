// Plain stand-in for the Unity engine API (UnityEngine.Animator), so the game's scripts run without Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    // No clips run: the animator only knows the state names the host gives it and which one was played last.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [SerializeField] List<string> m_States = new List<string>();
        [System.NonSerialized] string m_Current;

        // Host side: the current state's name; before any Play it is the first state added (the default state).
        public string CurrentState => m_Current ?? (m_States.Count > 0 ? m_States[0] : null);

        // Host side: declares a state of the controller, like the editor's state machine.
        public void AddState(string _name) { if (!m_States.Contains(_name)) m_States.Add(_name); }

        public void Play(string _stateName, int _layer = -1, float _normalizedTime = float.NegativeInfinity)
        {
            if (!m_States.Contains(_stateName)) { Debug.LogWarning("Animator.Play: state could not be found: " + _stateName); return; }
            m_Current = _stateName;
        }

        public bool HasState(int _layer, int _stateID) => m_States.Exists(s => StringToHash(s) == _stateID);

        public static int StringToHash(string _name)
        {
            uint h = 2166136261;
            foreach (char c in _name) h = (h ^ c) * 16777619;
            return (int)h;
        }
    }
}
