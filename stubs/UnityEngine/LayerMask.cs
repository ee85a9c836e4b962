// Plain stand-in for the Unity engine: LayerMask (a layer bit mask; named layers get stable indices).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> names = new List<string>
        { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value;

        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        // Built-in layers keep Unity's indices; any other name gets the next free user layer (8 up), for good.
        public static int NameToLayer(string name)
        {
            int i = names.IndexOf(name);
            if (i < 0 && !string.IsNullOrEmpty(name) && names.Count < 32) { names.Add(name); i = names.Count - 1; }
            return i;
        }
    }
}
