namespace Cat.LogSystem
{
    /// <summary>
    /// Logs with the name of T in front of each message.
    /// </summary>
    public class CatLog<T>
    {
        private static readonly string Prefix = "[" + typeof(T).Name + "] ";

        public void Debug(string fmt, params object[] args)
        {
            UnityEngine.Debug.Log(Prefix + CatLog.Format(fmt, args));
        }

        public void Error(string fmt, params object[] args)
        {
            UnityEngine.Debug.LogError(Prefix + CatLog.Format(fmt, args));
        }
    }

    /// <summary>
    /// Logs errors with no prefix; a message is formatted only when arguments are given.
    /// </summary>
    public static class CatLog
    {
        public static void Error(string fmt, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(fmt, args));
        }

        internal static string Format(string fmt, object[] args)
        {
            return args == null || args.Length == 0 ? fmt : string.Format(fmt, args);
        }
    }
}
