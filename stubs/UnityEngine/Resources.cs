// Stand-in for the Unity engine's asset loading (Resources, Application, AudioClip, AudioSource). Not Unity.
//
// The stand-in prefab format read by Resources.Load for a .prefab path:
//   one GameObject a line, two spaces of indent a level, "Name : Component, Component";
//   components are named by type name and found in the loaded assemblies; a Transform is always there;
//   a leading "-" makes the object start inactive; "#" starts a comment; blank lines are skipped.
// Any other existing file loads as an AudioClip named after the file (the sounds are blank placeholders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _root;

        /// <summary>The project's folder: PROJECTM_ROOT, or the first folder up from here that holds Assets/.</summary>
        public static string projectPath
        {
            get
            {
                if (_root == null)
                {
                    _root = Environment.GetEnvironmentVariable("PROJECTM_ROOT");
                    if (string.IsNullOrEmpty(_root))
                        _root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
                }
                return _root;
            }
        }

        public static string dataPath { get { return Path.Combine(projectPath, "Assets"); } }

        private static string FindRoot(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Assets")))
                    return d.FullName;
            }
            return null;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Loads the asset at that project path once; later calls return the same asset, null when absent.</summary>
        public static Object Load(string path)
        {
            Object asset;
            if (loaded.TryGetValue(path, out asset)) return asset;
            string file = Path.Combine(Application.projectPath, path);
            if (!File.Exists(file)) return null;
            if (path.EndsWith(".prefab", StringComparison.Ordinal))
                asset = ParsePrefab(File.ReadAllLines(file), path);
            else
                asset = new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
            loaded[path] = asset;
            return asset;
        }

        private static GameObject ParsePrefab(string[] lines, string path)
        {
            GameObject root = null;
            List<GameObject> levels = new List<GameObject>();
            foreach (string raw in lines)
            {
                string line = raw;
                int hash = line.IndexOf('#');
                if (hash >= 0) line = line.Substring(0, hash);
                if (line.Trim().Length == 0) continue;
                int indent = 0;
                while (indent < line.Length && line[indent] == ' ') indent++;
                int level = indent / 2;
                string text = line.Trim();
                bool inactive = text.StartsWith("-", StringComparison.Ordinal);
                if (inactive) text = text.Substring(1);
                string[] parts = text.Split(new char[] { ':' }, 2);
                GameObject go = new GameObject(parts[0].Trim(), true);
                go._activeSelf = !inactive;
                if (parts.Length > 1)
                {
                    foreach (string typeName in parts[1].Split(','))
                    {
                        if (typeName.Trim().Length == 0) continue;
                        Type type = FindComponentType(typeName.Trim());
                        if (type == null) Debug.LogError(path + ": no component type " + typeName.Trim());
                        else Engine.NewComponent(go, type);
                    }
                }
                if (level == 0)
                {
                    root = go;
                }
                else
                {
                    go.transform.SetParentQuiet(levels[level - 1].transform);
                }
                if (levels.Count > level) levels.RemoveRange(level, levels.Count - level);
                levels.Add(go);
            }
            return root;
        }

        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        private static Type FindComponentType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (System.Reflection.AssemblyName reference in a.GetReferencedAssemblies())
                {
                    try { System.Reflection.Assembly.Load(reference); } catch (Exception) { }
                }
            }
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type t in all)
                {
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
                        found = t;
                }
            }
            types[name] = found;
            return found;
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Playing a clip writes one line.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip audioClip)
        {
            if (audioClip != null)
                Engine.output.WriteLine("[sound] " + audioClip.name);
        }
    }
}
