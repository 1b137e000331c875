// Stand-in for Unity's Object: identity, fake-null after Destroy, Instantiate (copying a hierarchy), Find*, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        static int lastId;
        [NonSerialized] internal int id = System.Threading.Interlocked.Increment(ref lastId);
        [NonSerialized] internal bool destroyed;

        public virtual string name { get; set; }
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null || obj.destroyed) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// No allowDestroyingAssets parameter and no check, so a prefab made by CreatePrefab is
        /// destroyed like any object, while Unity refuses to destroy assets this way and logs an
        /// error.
        /// </summary>
        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.roots.ToArray().SelectMany(r => r.Below(false)).SelectMany(g => g.GetComponents<T>()).ToArray();

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

        // The scripts instantiate only GameObjects and components.
        static Object Clone(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // Any Object that is neither a GameObject nor a Component fails this cast, while
            // Unity's Instantiate also clones assets such as meshes and materials.
            var src = original as GameObject ?? ((Component)original).gameObject;
            var pairs = new List<(object from, object to)>();
            var root = CopyTree(src, map, pairs);
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            root.name = src.name + "(Clone)";
            var rt = root.transform;
            var st = src.transform;
            if (parent == null) { rt.localPosition = st.position; rt.localRotation = st.rotation; }
            rt.Attach(parent);
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            PlayerLoop.Refresh(root);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(object, object)> pairs)
        {
            var g = new GameObject(src.name, false);
            g.layer = src.layer; g.tag = src.tag; g.activeSelf = src.activeSelf;
            map[src] = g;
            map[src.transform] = g.transform;
            pairs.Add((src.transform, g.transform));
            foreach (var c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                var d = g.Create(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var t in src.transform.children.ToArray())
            {
                var child = CopyTree(t.gameObject, map, pairs);
                child.transform.parentT = g.transform;
                g.transform.children.Add(child.transform);
            }
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Object) return v;
            if (v is Delegate d) return Delegate.Combine(d.GetInvocationList().Select(x =>
                x.Target != null && map.TryGetValue(x.Target, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
            var type = v.GetType();
            if (v is Array a)
            {
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map));
                return nl;
            }
            string ns = type.Namespace ?? "";
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return map[v] = Activator.CreateInstance(type, v);
            if (ns.StartsWith("System") || v is YieldInstruction || !(type.IsSerializable || ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro"))) return v;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
