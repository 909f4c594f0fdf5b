/*
 * Shows the current guide step's text in its own layer above the screen that launched it. A screen
 * maps its task name to a location and asks QueryUserGuide for a step there. It then passes that
 * step to LaunchUserGuide along with callbacks that block and unblock its own input. The guide
 * task loads, shows the text and runs blockInput once. A click finishes the step, pauses the guide
 * and runs unblockInput once, and the next launch resumes the same paused task with the new step.
 */
using System;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.LogicManage;
using UnityEngine;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// Shows the player's current guide step on top of a screen; clicking it ends the step.
    /// </summary>
    public class UserGuideUITask : UITaskBase
    {
        private ConfUserGuideData _guide;
        private Action _blockInput;
        private Action _unblockInput;
        private UILabel _label;

        public UserGuideUITask()
            : base(typeof(UserGuideUITask).Name)
        {
        }

        public static string GetLocationByUITaskName(string taskName)
        {
            // Strips a trailing "UITask", e.g. "PVEEventUITask" gives "PVEEvent"; other names come
            // back unchanged.
            return taskName.EndsWith("UITask") ? taskName.Substring(0, taskName.Length - "UITask".Length) : taskName;
        }

        /// <summary>
        /// The player's current guide step when it is at that location, else null.
        /// </summary>
        public static ConfUserGuideData QueryUserGuide(string location)
        {
            return UserGuideManager.QueryCurrentStep(GameClient.instance.playerContext, location);
        }

        /// <summary>
        /// Runs onLaunch now; blockInput runs when the guide shows, on a later frame than the screen's own
        /// load, and unblockInput when the guide is clicked.
        /// </summary>
        public static void LaunchUserGuide(ConfUserGuideData guide, Action onLaunch, Action blockInput, Action unblockInput)
        {
            if (onLaunch != null)
                onLaunch();
            UITaskManager.Instance.StartUITask<UserGuideUITask>(typeof(UserGuideUITask).Name, (UserGuideUITask task) =>
            {
                task._guide = guide;
                task._blockInput = blockInput;
                task._unblockInput = unblockInput;
            });
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("UserGuideUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("UserGuideUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            if (_label == null)
            {
                _label = _uiLayer.GetComponentsInChildren<UILabel>(true)[0];
                // Hooked only once, because a pause keeps _label and its listener for later
                // guides.
                UIEventListener.Get(_label.gameObject).onClick = OnGuideClick;
            }
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            if (_label == null)
                return;
            _label.text = _guide.Text;
            SceneManager.instance.PushStack(_uiLayer);
            // The callback is cleared before it runs, so a later refresh of the same guide does
            // not block input again.
            Action block = _blockInput;
            _blockInput = null;
            if (block != null)
                block();
        }

        private void OnGuideClick(GameObject go)
        {
            // Clicks during a load or after the pause are ignored.
            if (_blockUIInput || state != TaskState.Running)
                return;
            // The step is finished before the pause and the unblock, so the screen regains input
            // with the step already done.
            UserGuideManager.FinishStep(GameClient.instance.playerContext, _guide);
            Pause();
            Action unblock = _unblockInput;
            _unblockInput = null;
            if (unblock != null)
                unblock();
        }
    }
}
