/*
 * Manages UI screens: each ScreenLayer is an object under one shared UIRoot, created from prefabs
 * on demand and cached by name. A stack list decides which layers are shown and in what sibling
 * order. Tick announces a new layer's creation on a later frame, so listeners subscribed right
 * after FindOrCreateLayer still receive LoadFinished.
 */
using System.Collections.Generic;
using System.IO;
using Quaterex.ProjectM.Core;
using UnityEngine;

namespace Quaterex.ProjectM.Controller
{
    public delegate void ScreenLayerDelegate(string layerName, string eventName, string param);

    public enum ScreenLayerType
    {
        UI,
    }

    /// <summary>
    /// A screen's root under the UI root; shown only while it is in the scene manager's stack.
    /// </summary>
    public class ScreenLayer : MonoBehaviour
    {
        /// <summary>
        /// Handlers get the layer's GameObject name as layerName, which is the key the layer was
        /// created under.
        /// </summary>
        public event ScreenLayerDelegate events;

        public void RaiseEvent(string eventName, string param)
        {
            if (events != null)
                events(name, eventName, param);
        }
    }

    public class SceneManager
    {
        public static SceneManager instance;

        private GameObject _uiRoot;
        private Dictionary<string, ScreenLayer> _layers = new Dictionary<string, ScreenLayer>();
        private List<ScreenLayer> _stack = new List<ScreenLayer>();
        /// <summary>
        /// Layers still waiting for LoadFinished, each paired with the Time.time at which it was
        /// created.
        /// </summary>
        private List<KeyValuePair<ScreenLayer, float>> _loading = new List<KeyValuePair<ScreenLayer, float>>();

        public SceneManager()
        {
            _uiRoot = new GameObject("UIRoot");
        }

        public ScreenLayer FindOrCreateLayer(string name, ScreenLayerType type, string resPath)
        {
            return FindOrCreateLayer(name, type, new string[] { resPath });
        }

        /// <summary>
        /// Loads the prefabs into a new hidden layer and raises its "LoadFinished" event on a later frame;
        /// an existing layer is returned as it is.
        /// </summary>
        public ScreenLayer FindOrCreateLayer(string name, ScreenLayerType type, string[] resPaths)
        {
            ScreenLayer layer;
            if (_layers.TryGetValue(name, out layer))
                return layer;
            GameObject go = new GameObject(name);
            // Created inactive so that the new views stay hidden until PushStack shows the layer.
            go.SetActive(false);
            go.transform.parent = _uiRoot.transform;
            layer = go.AddComponent<ScreenLayer>();
            foreach (string path in resPaths)
            {
                GameObject asset = PrefabLoader.Load(path);
                // Prefabs that fail to load are skipped, so a layer can end up with fewer views
                // than paths.
                if (asset == null)
                    continue;
                GameObject view = Object.Instantiate(asset, go.transform) as GameObject;
                view.name = asset.name;
            }
            _layers[name] = layer;
            _loading.Add(new KeyValuePair<ScreenLayer, float>(layer, Time.time));
            return layer;
        }

        /// <summary>
        /// Called each frame: raises LoadFinished for layers created in an earlier frame.
        /// </summary>
        public void Tick()
        {
            // Iterates over a copy because the list changes inside the loop, including when
            // handlers create new layers.
            foreach (KeyValuePair<ScreenLayer, float> item in _loading.ToArray())
            {
                // Time.time stays the same within a frame, so a layer created this frame has an
                // equal stamp and waits. From the next frame on its stamp is smaller, and the
                // event fires.
                if (item.Value >= Time.time)
                    continue;
                _loading.Remove(item);
                item.Key.RaiseEvent("LoadFinished", string.Empty);
            }
        }

        public void PushStack(ScreenLayer layer)
        {
            // Removing first means pushing a layer that is already on the stack moves it to the
            // top instead of adding it twice.
            _stack.Remove(layer);
            _stack.Add(layer);
            // Moves the layer to the end of UIRoot's children, so sibling order follows stack
            // order.
            layer.transform.SetAsLastSibling();
            layer.gameObject.SetActive(true);
        }

        public void PopStack(ScreenLayer layer)
        {
            if (_stack.Remove(layer))
                layer.gameObject.SetActive(false);
        }

        public int GetDepthInStack(ScreenLayer layer)
        {
            // Returns -1 for a layer not on the stack; otherwise 0 is the bottom.
            return _stack.IndexOf(layer);
        }
    }

    public static class ResourcePathHelper
    {
        /// <summary>
        /// A UI layer's prefab path, or else an atlas's.
        /// </summary>
        public static string GetResPath(string name)
        {
            string uiPath = "Assets/ArtistAssets/Prefabs/UI/" + name + ".prefab";
            // If no UI prefab file exists, the atlas path is returned without being checked.
            if (File.Exists(Path.Combine(Application.projectPath, uiPath)))
                return uiPath;
            return "Assets/ArtistAssets/Atlas/" + name + ".prefab";
        }
    }
}
