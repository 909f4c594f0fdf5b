/*
 * Registry and launcher of UI tasks keyed by name, reached through the static Instance.
 * StartUITask creates a task only for an unknown name, runs the setup callback on every call, then
 * resumes, refreshes or starts the task according to its state. ShowProDropItem maps a drop item's
 * type to a detail screen and its config row. FindUITask and PauseUITask let other screens reach
 * tasks by name.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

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
                // The cast throws InvalidCastException if the name was first used with a different
                // task type.
                task = (T)existing;
            }
            else
            {
                task = new T();
                _tasks[name] = task;
            }
            // Setup runs on every call before any state change, so a paused or running task gets
            // its new data before it resumes or refreshes.
            if (setup != null)
                setup(task);
            switch (task.state)
            {
                case TaskState.Paused:
                    task.Resume();
                    break;
                // A running task is not restarted; it only re-reads its data into the view.
                case TaskState.Running:
                    task.UpdateDynamicDataAndView();
                    break;
                // New tasks, stopped tasks and any other state start afresh.
                default:
                    task.Start();
                    break;
            }
            return task;
        }

        public void PauseUITask(string name)
        {
            UITaskBase task;
            // Unknown names are ignored.
            if (_tasks.TryGetValue(name, out task))
                task.Pause();
        }

        /// <summary>
        /// Opens the detail screen for the item's type; onClose runs when that screen closes.
        /// </summary>
        public static void ShowProDropItem(ProDropItemInfo item, Action onClose)
        {
            ConfigDataLoader conf = LogicDataHelper.ConfigDataLoader;
            switch ((ItemType)item.Type)
            {
                case ItemType.Equip:
                case ItemType.EquipFragment:
                    // Equips and their fragments both show the equip row for item.Id. The empty
                    // return name means closing resumes no screen and only onClose runs.
                    Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) => task.SetupForStart(conf.GetEquipInfo(item.Id), string.Empty, onClose));
                    break;
                case ItemType.Kongfu:
                case ItemType.KongfuFragment:
                    Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) => task.SetupForStart(conf.GetKongfuInfo(item.Id), string.Empty, onClose));
                    break;
                case ItemType.Item:
                    Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (ItemInfoUITask task) => task.SetupForStart(conf.GetItemInfo(item.Id), onClose));
                    break;
                case ItemType.Card:
                case ItemType.CardFragment:
                    Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (CardInfoUITask task) => task.SetupOnStart(conf.GetCardInfo(item.Id), string.Empty, onClose, null));
                    break;
                default:
                    // Types with no detail screen call onClose at once, so the caller's flow still
                    // continues.
                    if (onClose != null)
                        onClose();
                    break;
            }
        }

        public UITaskBase FindUITask(string name)
        {
            UITaskBase task;
            _tasks.TryGetValue(name, out task);
            return task;
        }
    }
}
