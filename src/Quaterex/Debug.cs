namespace Quaterex
{
    /// <summary>
    /// The game's log. LogError takes extra objects (a path, an asset) that are written after the message.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            UnityEngine.Debug.Log(message);
        }

        public static void LogError(object message, params object[] args)
        {
            UnityEngine.Debug.LogError(args.Length == 0 ? message : message + " " + string.Join(" ", args));
        }
    }
}
