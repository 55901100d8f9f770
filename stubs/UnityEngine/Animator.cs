// Stand-in for UnityEngine.Animator and its controller asset: it keeps the parameters it is given, and a trigger
// that leads to one of the controller's states is taken at the next frame, showing or hiding the object at once.
using System.Collections.Generic;

namespace UnityEngine
{
    // The controller in its plainest form: for each trigger, the alpha of the state it enters.
    public class RuntimeAnimatorController : Object
    {
        public readonly Dictionary<string, float> States = new Dictionary<string, float>();
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController _runtimeAnimatorController;
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get { return _runtimeAnimatorController; } set { _runtimeAnimatorController = value; } }

        private void Update()
        {
            if (_runtimeAnimatorController == null)
                return;
            foreach (KeyValuePair<string, float> state in _runtimeAnimatorController.States)
            {
                if (!GetTrigger(state.Key))
                    continue;
                ResetTrigger(state.Key);
                CanvasGroup group = GetComponent<CanvasGroup>();
                group.alpha = state.Value;
                group.interactable = group.blocksRaycasts = state.Value > 0f;
            }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void SetTrigger(int id) => _parameters[id] = true;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _parameters[id] = false;
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public bool GetTrigger(int id) => _parameters.TryGetValue(id, out object v) && v is bool b && b;
        public bool GetTrigger(string name) => GetTrigger(StringToHash(name));
        public void SetBool(int id, bool value) => _parameters[id] = value;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public bool GetBool(int id) => GetTrigger(id);
        public bool GetBool(string name) => GetTrigger(name);
        public void SetInteger(int id, int value) => _parameters[id] = value;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public int GetInteger(int id) => _parameters.TryGetValue(id, out object v) && v is int i ? i : 0;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
    }
}
