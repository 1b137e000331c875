// Stand-in for the Unity player's loop: scenes, frames, life-cycle messages, coroutine scheduling and delayed destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static bool quitRequested;
        public static Action<string> log = Console.WriteLine;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<GameObject> prefabs = new List<GameObject>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string sceneName = "";
        static string pendingScene;
        static AsyncOperation pendingOp;
        internal static bool inFrame, building;
        internal static Phase phase = Phase.None;
        internal static int tick;
        static GameObject mouseOver;
        internal static Action onReset;

        internal enum Phase { None, Fixed, Update, EndOfFrame }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name, false) { prefab = true };
            prefabs.Add(go);
            return go;
        }

        public static IEnumerable<GameObject> SceneRoots() => roots.Where(g => !g.destroyed).ToArray();

        public static void Reset()
        {
            inFrame = building = false;
            foreach (var go in roots.ToArray()) DestroyNow(go);
            foreach (var go in prefabs) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); routines.Clear(); prefabs.Clear(); doomed.Clear(); scenes.Clear();
            sceneName = ""; pendingScene = null; pendingOp = null; mouseOver = null; quitRequested = false;
            phase = Phase.None; tick = 0;
            Resources.Clear(); Input.Clear(); Time.Clear();
            onReset?.Invoke();
        }

        public static void RunFrame()
        {
            inFrame = true;
            try
            {
                Time.Advance();
                Input.BeginFrame();
                foreach (var mb in Live()) EnsureStarted(mb);
                tick++; phase = Phase.Fixed;
                // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more
                // times per frame to keep pace with fixedDeltaTime.
                foreach (var mb in Live()) { EnsureStarted(mb); Call(mb, Msg.FixedUpdate); }
                StepRoutines();
                tick++; phase = Phase.Update;
                foreach (var mb in Live()) { EnsureStarted(mb); Call(mb, Msg.Update); }
                StepRoutines();
                foreach (var mb in Live()) Call(mb, Msg.LateUpdate);
                MouseEvents();
                // OnGUI is called once per frame here, while Unity calls it once per GUI event, at
                // least a layout pass and a repaint each frame.
                foreach (var mb in Live()) Call(mb, Msg.OnGUI);
                ProcessDestroys();
                tick++; phase = Phase.EndOfFrame;
                StepRoutines();
                phase = Phase.None;
                ProcessDestroys();
                if (pendingScene != null) { var s = pendingScene; var op = pendingOp; pendingScene = null; pendingOp = null; Load(s); if (op != null) op.done = true; }
            }
            finally { inFrame = false; phase = Phase.None; }
        }

        static MonoBehaviour[] Live() => behaviours.Where(b => b.isOn).ToArray();

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb.started || !mb.isOn) return;
            mb.started = true;
            if (Call(mb, Msg.Start) is IEnumerator e && mb.isOn) mb.StartCoroutine(e);
        }

        static void StepRoutines()
        {
            foreach (var c in routines.ToArray())
                if (!c.done && c.Ready()) c.Step();
            routines.RemoveAll(c => c.done);
        }

        static void MouseEvents()
        {
            GameObject hitGo = null;
            try
            {
                var cam = Camera.main;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) && hit.collider != null)
                    hitGo = hit.collider.gameObject;
            }
            catch (Exception e) { Debug.LogException(e); }
            if (mouseOver != hitGo)
            {
                if (mouseOver != null) Send(mouseOver, Msg.OnMouseExit);
                mouseOver = hitGo;
                if (hitGo != null) Send(hitGo, Msg.OnMouseEnter);
            }
            if (hitGo != null) Send(hitGo, Msg.OnMouseOver);
        }

        static void Send(GameObject go, Msg m)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.isOn) Call(mb, m);
        }

        // ---- scenes ----
        internal static bool HasScene(string name) => scenes.ContainsKey(name);

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (!inFrame) { Load(name); if (op != null) op.done = true; return; }
            if (pendingOp != null && pendingOp != op) pendingOp.done = true;
            pendingScene = name; pendingOp = op;
        }

        static void Load(string name)
        {
            foreach (var go in roots.ToArray())
                if (!go.dontDestroy) DestroyNow(go);
            roots.RemoveAll(g => g.destroyed);
            doomed.RemoveAll(d => d.obj.destroyed);
            sceneName = name;
            building = true;
            try { scenes[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = false; }
            foreach (var go in roots.ToArray()) Refresh(go);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay) => doomed.Add((obj, Time.time + delay));

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 8 && doomed.Count > 0; guard++)
            {
                var due = doomed.Where(d => d.at <= Time.time + 1e-5f).ToList();
                if (due.Count == 0) break;
                doomed.RemoveAll(d => d.at <= Time.time + 1e-5f);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.isOn) { mb.isOn = false; Call(mb, Msg.OnDisable); }
                    if (mb.awoken) Call(mb, Msg.OnDestroy);
                    Forget(mb);
                }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.isOn) { mb.isOn = false; Call(mb, Msg.OnDisable); }
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { Call(mb, Msg.OnDestroy); Forget(mb); }
            var p = go.transform.parentT;
            if (p != null) p.children.Remove(go.transform);
            roots.Remove(go);
            foreach (var g in all)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            if (mouseOver == go) mouseOver = null;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var t in go.transform.children) Collect(t.gameObject, all);
        }

        static void Forget(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            behaviours.Remove(mb);
        }

        // ---- life cycle ----
        internal static bool InScene(GameObject go)
        {
            var t = go.transform;
            while (t.parentT != null) t = t.parentT;
            return !t.gameObject.prefab;
        }

        internal static void Refresh(GameObject go)
        {
            if (building || go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            if (!go.activeInHierarchy)
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (building || mb.destroyed) return;
            var go = mb.gameObject;
            bool live = !go.destroyed && go.activeInHierarchy && InScene(go);
            if (live && !mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, Msg.Awake);
                if (mb.destroyed) return;
                live = !go.destroyed && go.activeInHierarchy && InScene(go);
            }
            bool on = live && mb.enabled;
            if (on && !mb.isOn) { mb.isOn = true; Call(mb, Msg.OnEnable); }
            else if (!on && mb.isOn) { mb.isOn = false; Call(mb, Msg.OnDisable); }
        }

        // ---- messages ----
        internal enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnMouseEnter, OnMouseOver, OnMouseExit }
        /// <summary>
        /// Only these twelve messages are ever sent, so methods Unity would call, such as
        /// OnApplicationQuit, OnTriggerEnter or OnCollisionEnter, never run in this stub.
        /// </summary>
        static readonly string[] msgNames = Enum.GetNames(typeof(Msg));
        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Methods(Type type)
        {
            if (cache.TryGetValue(type, out var ms)) return ms;
            ms = new MethodInfo[msgNames.Length];
            for (int i = 0; i < ms.Length; i++)
                for (var t = type; t != null && t != typeof(MonoBehaviour) && ms[i] == null; t = t.BaseType)
                    ms[i] = t.GetMethod(msgNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return cache[type] = ms;
        }

        internal static object Call(MonoBehaviour mb, Msg m)
        {
            var mi = Methods(mb.GetType())[(int)m];
            if (mi == null) return null;
            try { return mi.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }
}
