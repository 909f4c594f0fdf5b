using System;
using System.Collections.Generic;

namespace Quaterex.ProjectM.NetWork.Net
{
    /// <summary>
    /// What the client connection talks to: it takes a request message and answers with the reply messages.
    /// </summary>
    public interface IServerLink
    {
        List<object> OnRequest(object request);
    }

    /// <summary>
    /// The client connection: sends requests to the server it was handed, queues the replies and hands them
    /// to the receiver on the main thread, one frame later, from Tick.
    /// </summary>
    public class NetConnection
    {
        private IServerLink _server;
        private Action<object> _receiver;
        private List<object> _inbox = new List<object>();

        public bool IsConnected { get { return _server != null; } }

        public void Connect(IServerLink server, Action<object> receiver)
        {
            _server = server;
            _receiver = receiver;
        }

        public void Send(object request)
        {
            if (_server == null)
            {
                Debug.LogError("Not connected, dropped " + request.GetType().Name);
                return;
            }
            _inbox.AddRange(_server.OnRequest(request));
        }

        public void Tick()
        {
            List<object> messages = _inbox;
            _inbox = new List<object>();
            foreach (object message in messages)
                _receiver(message);
        }
    }
}
