/*
 * Sends the account name through the player context and completes on the login ack. It keeps the
 * ack in Msg and counts any ack as success, because LoginAck has no Result field.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.NetWork;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    public class LoginReqNetTask : NetworkTransactionTask
    {
        private string _account;

        public LoginReqNetTask(string account)
            : base(typeof(LoginReqNetTask).Name)
        {
            _account = account;
        }

        public LoginAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnLoginAck += OnLoginAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            // Removal runs in the reverse order of registration: this handler first, then the
            // base.
            GameClient.instance.playerContext.EventOnLoginAck -= OnLoginAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnLoginReq(_account);
        }

        private void OnLoginAck(LoginAck ack)
        {
            Msg = ack;
            isSuccess = true;
            // Stopping here ends the transaction; the caller reads Msg from the task's onStop.
            Stop();
        }
    }
}
