/*
 * A base for tasks that wait for one server ack, stopping on a timeout or on the server's stop
 * notice. OnStart clears the flags and the timer, registers handlers, then starts the request, and
 * OnStop removes the handlers. Subclasses override StartNetWorking to send and the register pair
 * to hook their acks.
 */
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.NetWork
{
    /// <summary>
    /// One request and its ack. It stops unsuccessfully when no ack comes within TimeOut seconds, and with
    /// isRelogin when the server says it is going to stop.
    /// </summary>
    public class NetworkTransactionTask : Task
    {
        public const float TimeOut = 10f;

        public bool isSuccess;
        public bool isRelogin;
        private float _elapsed;

        public NetworkTransactionTask(string name)
            : base(name)
        {
        }

        protected override bool OnStart()
        {
            isSuccess = false;
            isRelogin = false;
            _elapsed = 0f;
            RegisterNetworkEvent();
            StartNetWorking();
            return true;
        }

        protected override void OnStop()
        {
            UnregisterNetworkEvent();
        }

        protected override void OnUpdate()
        {
            _elapsed += UnityEngine.Time.deltaTime;
            // The timer sums frame deltas, so at 60 frames per second about 600 frames pass before
            // 10 seconds are reached. On timeout, isSuccess stays false.
            if (_elapsed >= TimeOut)
            {
                Debug.Log(name + " timed out");
                Stop();
            }
        }

        /// <summary>
        /// Overrides must keep the pair matched: whatever is added here is removed in
        /// UnregisterNetworkEvent when OnStop runs.
        /// </summary>
        protected virtual void RegisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnServerWillStopNtf += OnServerWillStop;
        }

        protected virtual void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnServerWillStopNtf -= OnServerWillStop;
        }

        protected virtual void StartNetWorking()
        {
        }

        private void OnServerWillStop()
        {
            isRelogin = true;
            Stop();
        }
    }
}
