// Stand-in for the Unity engine (UnityEngine.Serialization): FormerlySerializedAs, which only names a
// field's former serialized name; nothing reads it here.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        readonly string _oldName;

        public FormerlySerializedAsAttribute(string oldName)
        {
            _oldName = oldName;
        }

        public string oldName { get { return _oldName; } }
    }
}
