// Stand-in for Unity's Resources: the assets the player registered under a path.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object obj) => assets[path] = obj;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var o) && o != null ? o as T : null;
        internal static void Clear() => assets.Clear();
    }
}
