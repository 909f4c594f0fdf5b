/*
 * Gives work units a shared life cycle. Start adds a task to one static running list, UpdateAll
 * calls OnUpdate on running tasks each frame, and Stop removes the task and fires onStop.
 * Subclasses override the On* hooks, and a false from OnStart or OnResume stops the task at once.
 * LoadAssetsTask does all its loading in its first update and then stops itself.
 */
using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.Core
{
    public enum TaskState
    {
        Init,
        Running,
        Paused,
        Stopped,
    }

    /// <summary>
    /// A unit of work with a life cycle. Running tasks get OnUpdate each frame from GameClient.
    /// </summary>
    public class Task
    {
        private static readonly List<Task> running = new List<Task>();

        public string name;
        /// <summary>
        /// Goes from Init to Running, between Running and Paused, and to Stopped. A stopped task
        /// can be started again, because Start refuses only Running or Paused.
        /// </summary>
        public TaskState state = TaskState.Init;
        public event Action<Task> onStop;

        public Task(string name)
        {
            this.name = name;
        }

        public void Start()
        {
            if (state == TaskState.Running || state == TaskState.Paused)
                return;
            state = TaskState.Running;
            // The task is added before OnStart runs, so a failed start passes through Stop, which
            // removes it again and fires onStop.
            running.Add(this);
            if (!OnStart())
                Stop();
        }

        public void Stop()
        {
            // Stopping a task that never started does nothing and fires no onStop.
            if (state == TaskState.Stopped || state == TaskState.Init)
                return;
            state = TaskState.Stopped;
            running.Remove(this);
            OnStop();
            if (onStop != null)
                onStop(this);
        }

        public void Pause()
        {
            if (state != TaskState.Running)
                return;
            // A paused task stays in the running list; UpdateAll simply skips it.
            state = TaskState.Paused;
            OnPause();
        }

        public void Resume()
        {
            if (state != TaskState.Paused)
                return;
            state = TaskState.Running;
            if (!OnResume())
                Stop();
        }

        protected virtual bool OnStart() { return true; }
        protected virtual void OnStop() { }
        protected virtual void OnPause() { }
        protected virtual bool OnResume() { return true; }
        protected virtual void OnUpdate() { }

        public static void UpdateAll()
        {
            // Iterates over a copy so that tasks can start or stop others, or themselves, during
            // OnUpdate.
            foreach (Task task in running.ToArray())
            {
                if (task.state == TaskState.Running)
                    task.OnUpdate();
            }
        }

        public static void ClearAll()
        {
            running.Clear();
        }
    }

    /// <summary>
    /// Loads each path (atlas names through ResourcePathHelper) into loadedAssets on the next frame, then stops.
    /// </summary>
    public class LoadAssetsTask : Task
    {
        public Dictionary<string, UnityEngine.Object> loadedAssets;
        private IEnumerable<string> _otherPaths;
        private HashSet<string> _atlasPaths;

        public LoadAssetsTask(IEnumerable<string> otherPaths, HashSet<string> atlasPaths, Dictionary<string, UnityEngine.Object> loadedAssets)
            : base(typeof(LoadAssetsTask).Name)
        {
            _otherPaths = otherPaths;
            _atlasPaths = atlasPaths;
            this.loadedAssets = loadedAssets;
        }

        protected override void OnUpdate()
        {
            // Runs in the first update after Start: every path is loaded in that one frame, and
            // then the task stops.
            if (_otherPaths != null)
            {
                foreach (string path in _otherPaths)
                    loadedAssets[path] = PrefabLoader.Load(path);
            }
            if (_atlasPaths != null)
            {
                foreach (string path in _atlasPaths)
                {
                    UnityEngine.Object asset = UnityEngine.Resources.Load(Quaterex.ProjectM.Controller.ResourcePathHelper.GetResPath(path));
                    if (asset != null)
                        loadedAssets[path] = asset;
                }
            }
            Stop();
        }
    }
}
