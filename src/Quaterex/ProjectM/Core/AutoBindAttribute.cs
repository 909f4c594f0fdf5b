using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    public enum BindRange
    {
        InPrefab,
        InProject,
    }

    /// <summary>
    /// Binds a controller's field to an object of its prefab (by path, the field name when none is given),
    /// or to a prefab asset of the project (InProject).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AutoBindAttribute : Attribute
    {
        public string path;
        public BindRange range;

        public AutoBindAttribute(string path = null, BindRange range = BindRange.InPrefab)
        {
            this.path = path;
            this.range = range;
        }
    }

    /// <summary>
    /// Marks a bound prefab that is loaded on its own, not as a part of the binding prefab.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class UnbindDependenceAttribute : Attribute
    {
    }

    /// <summary>
    /// Loads prefab assets and binds the [AutoBind] fields of their controllers once, before any copy is
    /// made, so that copies carry the binding.
    /// </summary>
    public static class PrefabLoader
    {
        private static readonly HashSet<GameObject> bound = new HashSet<GameObject>();

        public static GameObject Load(string path)
        {
            GameObject asset = Resources.Load(path) as GameObject;
            if (asset == null)
            {
                Debug.LogError("Can't load prefab " + path);
                return null;
            }
            if (bound.Add(asset))
                Bind(asset);
            return asset;
        }

        private static void Bind(GameObject asset)
        {
            foreach (UIControllerBase ctrl in asset.GetComponentsInChildren<UIControllerBase>(true))
            {
                for (Type t = ctrl.GetType(); t != typeof(UIControllerBase); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        AutoBindAttribute attr = field.GetCustomAttribute<AutoBindAttribute>();
                        if (attr == null)
                            continue;
                        string path = attr.path ?? field.Name;
                        object value = null;
                        if (attr.range == BindRange.InProject)
                        {
                            value = Load(path);
                        }
                        else
                        {
                            Transform target = FindPath(ctrl.transform, path);
                            if (target != null)
                                value = field.FieldType == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(field.FieldType);
                        }
                        if (value == null)
                            Debug.LogError(string.Format("AutoBind: {0}.{1} finds nothing at \"{2}\"", ctrl.GetType().Name, field.Name, path));
                        else
                            field.SetValue(ctrl, value);
                    }
                }
            }
        }

        /// <summary>
        /// The path relative to the object; where that fails, its first part is searched for by name among
        /// all descendants and the rest is followed from there.
        /// </summary>
        public static Transform FindPath(Transform from, string path)
        {
            Transform direct = from.Find(path);
            if (direct != null)
                return direct;
            string[] parts = path.Split(new char[] { '/' }, 2);
            List<Transform> queue = new List<Transform>();
            queue.Add(from);
            for (int i = 0; i < queue.Count; i++)
            {
                Transform t = queue[i];
                if (t != from && t.name == parts[0])
                    return parts.Length == 1 ? t : t.Find(parts[1]);
                for (int c = 0; c < t.childCount; c++)
                    queue.Add(t.GetChild(c));
            }
            return null;
        }
    }
}
