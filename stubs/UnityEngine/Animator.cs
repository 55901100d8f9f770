// Stand-in for UnityEngine.Animator: no animation; it keeps the parameters it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();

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
