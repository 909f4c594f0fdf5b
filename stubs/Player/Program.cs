// The host's part: does what the Unity player would. It creates the start object (GameClient), hands it
// the game server stand-in, runs frames of simulated time and reads the player's console commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using ServerStandIn;
using UnityEngine;

namespace TextPlayer
{
    public class Player
    {
        public const string Help = "Commands: show | click NAME|PATH | wait SECONDS | quit";

        public GameServer server;
        public GameClient client;
        private TextWriter _out;

        public Player(TextWriter output)
        {
            _out = output;
            Engine.output = output;
        }

        /// <summary>
        /// A fresh scene with the game client, handed a server for that player file, and one second of frames.
        /// </summary>
        public void Boot(string playerFile)
        {
            LoadServer(playerFile);
            StartClient();
        }

        public void LoadServer(string playerFile)
        {
            Engine.Reset();
            ConfigDataLoader serverConfig = new ConfigDataLoader();
            serverConfig.LoadAll();
            server = GameServer.Load(playerFile, serverConfig);
        }

        public void StartClient()
        {
            GameObject go = new GameObject("GameClient");
            client = go.AddComponent<GameClient>();
            client.server = server;
            RunSeconds(1f);
        }

        public void RunSeconds(float seconds)
        {
            int frames = (int)Math.Round(seconds / Engine.FrameTime);
            for (int i = 0; i < frames; i++)
                Engine.Frame();
        }

        /// <summary>
        /// Runs one console line, then one simulated second of frames; false on quit.
        /// </summary>
        public bool Execute(string line)
        {
            string[] parts = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "quit":
                    return false;
                case "show":
                    _out.Write(Show());
                    break;
                case "click":
                    Click(arg);
                    break;
                case "wait":
                    float seconds;
                    if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                        RunSeconds(seconds);
                    else
                        _out.WriteLine("wait takes seconds, as in: wait 5");
                    break;
                default:
                    _out.WriteLine(Help);
                    return true;
            }
            RunSeconds(1f);
            return true;
        }

        /// <summary>
        /// Every active object (a name shared by siblings gets its place among them, as in "Item(Clone)[2]") that has a label, a sprite or a click listener, one a line.
        /// </summary>
        public string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, GameObject> item in ActiveObjects())
            {
                UILabel label = item.Value.GetComponent<UILabel>();
                UISprite sprite = item.Value.GetComponent<UISprite>();
                bool clickable = IsClickable(item.Value);
                if (label == null && sprite == null && !clickable)
                    continue;
                sb.Append(item.Key);
                if (label != null)
                    sb.Append("  \"").Append(label.text).Append('"').Append(label.color != Color.white ? " (" + label.color + ")" : "");
                if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
                    sb.Append("  sprite=").Append(sprite.spriteName);
                if (clickable)
                    sb.Append("  [click]");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// The shown objects of that name or path end; clickable ones first when there are several.
        /// </summary>
        public List<GameObject> Find(string nameOrPath)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (KeyValuePair<string, GameObject> item in ActiveObjects())
            {
                if (item.Value.name == nameOrPath || item.Key == nameOrPath || item.Key.EndsWith("/" + nameOrPath, StringComparison.Ordinal))
                    found.Add(item.Value);
            }
            if (found.Count > 1 && found.Exists(IsClickable))
                found = found.FindAll(IsClickable);
            return found;
        }

        public void Click(string nameOrPath)
        {
            List<GameObject> found = Find(nameOrPath);
            if (found.Count == 0)
            {
                _out.WriteLine("No shown object is called " + nameOrPath);
                return;
            }
            if (found.Count > 1)
            {
                _out.WriteLine(nameOrPath + " is not unique: give more of its path");
                return;
            }
            if (!IsClickable(found[0]))
            {
                _out.WriteLine(nameOrPath + " does not take clicks");
                return;
            }
            // Through the engine, which logs an exception in game code and goes on.
            UIEventListener.VoidDelegate onClick = found[0].GetComponent<UIEventListener>().onClick;
            Engine.Invoke(onClick, onClick.GetType().GetMethod("Invoke"), new object[] { found[0] });
        }

        private static bool IsClickable(GameObject go)
        {
            UIEventListener listener = go.GetComponent<UIEventListener>();
            return listener != null && listener.onClick != null;
        }

        private static List<KeyValuePair<string, GameObject>> ActiveObjects()
        {
            List<KeyValuePair<string, GameObject>> list = new List<KeyValuePair<string, GameObject>>();
            foreach (GameObject root in Engine.SceneRoots)
                Collect(root, root.name, list);
            return list;
        }

        private static void Collect(GameObject go, string path, List<KeyValuePair<string, GameObject>> list)
        {
            if (!go.activeSelf)
                return;
            list.Add(new KeyValuePair<string, GameObject>(path, go));
            Dictionary<string, int> seen = new Dictionary<string, int>();
            for (int i = 0; i < go.transform.childCount; i++)
            {
                GameObject child = go.transform.GetChild(i).gameObject;
                int same = 0;
                for (int j = 0; j < go.transform.childCount; j++)
                    if (go.transform.GetChild(j).name == child.name) same++;
                int nth;
                seen.TryGetValue(child.name, out nth);
                seen[child.name] = ++nth;
                Collect(child, path + "/" + child.name + (same > 1 ? "[" + nth + "]" : string.Empty), list);
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            Player player = new Player(Console.Out);
            Console.WriteLine(Player.Help);
            player.Boot(args.Length > 0 ? args[0] : null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!player.Execute(line))
                    break;
            }
        }
    }
}
