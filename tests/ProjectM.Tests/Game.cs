using System;
using System.Collections.Generic;
using System.IO;
using ServerStandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProjectM.Tests
{
    /// <summary>
    /// The game as the player runs it: the text player on the server stand-in, the default player file with
    /// the test's changes.
    /// </summary>
    public class Game
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly TextPlayer.Player Player;

        /// <summary>
        /// Order matters here: LoadServer builds the state, edit changes it, and only then does
        /// StartClient log in, so the client sees the edited data.
        /// </summary>
        public Game(Action<ServerState> edit = null)
        {
            Player = new TextPlayer.Player(Output);
            Player.LoadServer(null);
            if (edit != null)
                edit(Player.server.state);
            Player.StartClient();
        }

        public ServerState Server { get { return Player.server.state; } }

        public void Click(string nameOrPath)
        {
            Player.Execute("click " + nameOrPath);
        }

        public void Wait(float seconds)
        {
            Player.RunSeconds(seconds);
        }

        /// <summary>
        /// Fails the test unless exactly one object matches, so an ambiguous name is caught instead
        /// of one match being picked.
        /// </summary>
        public GameObject Find(string nameOrPath)
        {
            List<GameObject> found = Player.Find(nameOrPath);
            Assert.True(found.Count == 1, nameOrPath + " found " + found.Count + " times");
            return found[0];
        }

        /// <summary>
        /// Returns true for one or more matches; unlike Find, it does not need the match to be
        /// unique.
        /// </summary>
        public bool Shown(string nameOrPath)
        {
            return Player.Find(nameOrPath).Count > 0;
        }

        public string Label(string nameOrPath)
        {
            return Find(nameOrPath).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// The output since the last call.
        /// </summary>
        public string TakeOutput()
        {
            // Clearing the writer's builder makes the next call return only newer lines.
            string text = Output.ToString();
            Output.GetStringBuilder().Clear();
            return text;
        }
    }
}
