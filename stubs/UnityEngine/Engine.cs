// Stand-in for the Unity engine's player loop: frames of simulated time, the life cycle calls on
// MonoBehaviours, end-of-frame destruction and Instantiate's deep copy. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Simulated seconds that one frame advances.</summary>
        public const float FrameTime = 0.1f;

        /// <summary>Where logs, tips and sounds are written; the text player or a test may change it.</summary>
        public static TextWriter output = Console.Out;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static int frameCount;

        public static IList<GameObject> SceneRoots { get { return roots.AsReadOnly(); } }

        /// <summary>Empties the scene and sets the clock back to zero.</summary>
        public static void Reset()
        {
            roots.Clear();
            destroyQueue.Clear();
            frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
        }

        /// <summary>One frame: time moves on (from the frame count, so that it does not drift), new behaviours start, every live behaviour updates, due objects go.</summary>
        public static void Frame()
        {
            Time.deltaTime = FrameTime;
            Time.time = ++frameCount * FrameTime;
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
                CollectLive(root, live);
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.started && mb.enabled && mb.go.IsLive)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in live)
            {
                if (mb.started && mb.enabled && mb.go.IsLive && !mb.destroyed)
                    Call(mb, "Update");
            }
            DestroyDue();
        }

        private static void CollectLive(GameObject go, List<MonoBehaviour> live)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (Component c in go.components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) live.Add(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                CollectLive(child.gameObject, live);
        }

        internal static void QueueDestroy(Object obj, float when)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, when));
        }

        private static void DestroyDue()
        {
            List<KeyValuePair<Object, float>> due = destroyQueue.FindAll(delegate (KeyValuePair<Object, float> kv) { return kv.Value <= Time.time + 0.0001f; });
            destroyQueue.RemoveAll(delegate (KeyValuePair<Object, float> kv) { return kv.Value <= Time.time + 0.0001f; });
            foreach (KeyValuePair<Object, float> kv in due)
                DestroyNow(kv.Key);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (GameObject g in Subtree(go))
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && g.IsLive && mb.enabled) Call(mb, "OnDisable");
                        if (mb != null && mb.awoken) Call(mb, "OnDestroy");
                    }
                }
                go.transform.parent = null;
                roots.Remove(go);
                foreach (GameObject g in Subtree(go)) g.destroyed = true;
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null && comp.go.IsLive && mb.enabled) Call(mb, "OnDisable");
                if (mb != null && mb.awoken) Call(mb, "OnDestroy");
                comp.go.components.Remove(comp);
                comp.destroyed = true;
            }
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            all.Add(go);
            for (int i = 0; i < all.Count; i++)
                foreach (Transform child in all[i].transform.children)
                    all.Add(child.gameObject);
            return all;
        }

        internal static List<GameObject> LiveSubtree(GameObject go)
        {
            return Subtree(go).FindAll(delegate (GameObject g) { return g.IsLive; });
        }

        /// <summary>After an activation change: Awake and OnEnable for what came alive, OnDisable for what left.</summary>
        internal static void ApplyLiveChange(GameObject go, List<GameObject> before)
        {
            foreach (GameObject g in Subtree(go))
            {
                bool was = before.Contains(g);
                bool now = g.IsLive;
                if (was == now) continue;
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (now) Activate(mb);
                    else if (mb.enabled) Call(mb, "OnDisable");
                }
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (mb == null) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.go.IsLive) Call(mb, "OnEnable");
        }

        internal static Component NewComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            return c;
        }

        /// <summary>Calls the most derived parameterless method of that name, as Unity's messages do.</summary>
        internal static void Call(MonoBehaviour mb, string method)
        {
            string key = mb.GetType().FullName + "." + method;
            MethodInfo m;
            if (!methodCache.TryGetValue(key, out m))
            {
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methodCache[key] = m;
            }
            if (m != null) Invoke(mb, m, null);
        }

        /// <summary>An exception in game code is logged and the frame goes on, as in Unity.</summary>
        public static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        internal static Object Instantiate(Object original, Transform parent)
        {
            Component originalComponent = original as Component;
            GameObject source = originalComponent != null ? originalComponent.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> kv in new List<KeyValuePair<Object, Object>>(map))
            {
                Component from = kv.Key as Component;
                if (from != null) CopyFields(from, (Component)kv.Value, map);
            }
            copy.name = source.name + "(Clone)";
            foreach (GameObject g in Subtree(copy)) g.isAsset = false;
            if (parent != null) copy.transform.SetParentQuiet(parent);
            else roots.Add(copy);
            ApplyLiveChange(copy, new List<GameObject>());
            return originalComponent != null ? map[originalComponent] : copy;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, true);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy._activeSelf = source.activeSelf;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component cc = NewComponent(copy, c.GetType());
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled) ((Behaviour)cc)._enabled = false;
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParentQuiet(copy.transform);
            }
            return copy;
        }

        /// <summary>Public fields are copied, references into the copied hierarchy point at the copies.</summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
                CopyDeclaredFields(t, from, to, map);
        }

        private static void CopyDeclaredFields(Type t, Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic) continue;
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsInitOnly) continue;
                f.SetValue(to, Remap(f.GetValue(from), map));
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            IList list = value as IList;
            if (list != null && !(value is Array))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static void SetParentQuiet(this Transform t, Transform parent)
        {
            t._parent = parent;
            parent.children.Add(t);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.output.WriteLine("[log] " + message);
        }

        public static void LogError(object message)
        {
            Engine.output.WriteLine("[error] " + message);
        }
    }
}
