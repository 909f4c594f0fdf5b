using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Keeps one UI task a name.
    /// </summary>
    public class UITaskManager
    {
        public static UITaskManager Instance;

        private Dictionary<string, UITaskBase> _tasks = new Dictionary<string, UITaskBase>();

        /// <summary>
        /// Creates the task the first time and calls setup before it starts; resumes it when paused, starts it
        /// when new or stopped, and refreshes its view when it runs already.
        /// </summary>
        public T StartUITask<T>(string name, Action<T> setup = null) where T : UITaskBase, new()
        {
            UITaskBase existing;
            T task;
            if (_tasks.TryGetValue(name, out existing))
            {
                task = (T)existing;
            }
            else
            {
                task = new T();
                _tasks[name] = task;
            }
            if (setup != null)
                setup(task);
            switch (task.state)
            {
                case TaskState.Paused:
                    task.Resume();
                    break;
                case TaskState.Running:
                    task.UpdateDynamicDataAndView();
                    break;
                default:
                    task.Start();
                    break;
            }
            return task;
        }

        public void PauseUITask(string name)
        {
            UITaskBase task;
            if (_tasks.TryGetValue(name, out task))
                task.Pause();
        }

        public UITaskBase FindUITask(string name)
        {
            UITaskBase task;
            _tasks.TryGetValue(name, out task);
            return task;
        }
    }
}
