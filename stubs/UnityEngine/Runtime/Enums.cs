// Stand-in for the UnityEngine enums HideFlags, Space and SendMessageOptions (Unity 4 names and values).
using System;

namespace UnityEngine {

    [Flags]
    public enum HideFlags {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13
    }

    public enum Space {
        World = 0, Self = 1
    }

    public enum SendMessageOptions {
        RequireReceiver = 0, DontRequireReceiver = 1
    }
}
