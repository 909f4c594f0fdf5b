/*
 * Shows short text in the shared TipsBoxUI layer and stops itself after ShowTime seconds. Show
 * logs the text and goes through StartUITask, whose setup sets the text and resets the timer. A
 * second tip while one is showing therefore replaces its text and restarts the two seconds.
 * OnUpdate counts frame time down and stops the task at zero.
 */
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A tip on top of every screen, gone after two seconds.
    /// </summary>
    public class TipsBoxTask : UITaskBase
    {
        public const float ShowTime = 2f;

        private string _text = string.Empty;
        private float _timeLeft;
        private UILabel _label;

        public TipsBoxTask()
            : base(typeof(TipsBoxTask).Name)
        {
        }

        public static void Show(string text)
        {
            Debug.Log("Tip: " + text);
            UITaskManager.Instance.StartUITask<TipsBoxTask>(typeof(TipsBoxTask).Name, (TipsBoxTask task) =>
            {
                task._text = text;
                task._timeLeft = ShowTime;
            });
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("TipsBoxUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("TipsBoxUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            _label = _uiLayer.GetComponentsInChildren<UILabel>(true)[0];
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            if (_label == null)
                return;
            _label.text = _text;
            // Pushing on every refresh puts the layer back on the stack when a new tip arrives.
            SceneManager.instance.PushStack(_uiLayer);
        }

        protected override void OnUpdate()
        {
            _timeLeft -= UnityEngine.Time.deltaTime;
            if (_timeLeft <= 0f)
                Stop();
        }
    }
}
