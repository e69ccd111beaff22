// Stand-in for UnityEngine.Debug: writes to the console (stdout), and keeps the last lines for
// tests and the Player.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>When false, nothing is printed; the lines are still kept.</summary>
        public static bool Echo { get; set; } = true;

        /// <summary>The most recent lines, oldest first.</summary>
        public static readonly List<string> Lines = new List<string>();

        private static void Write(string level, object message)
        {
            var line = level + (message == null ? "Null" : message.ToString());
            lock (Lines)
            {
                Lines.Add(line);
                if (Lines.Count > 2000)
                {
                    Lines.RemoveRange(0, 1000);
                }
            }
            if (Echo)
            {
                Console.WriteLine(line);
            }
        }

        public static void Log(object message) => Write(string.Empty, message);

        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object when the log
        /// line is selected in the Editor console.
        /// </summary>
        public static void Log(object message, Object context) => Write(string.Empty, message);

        public static void LogWarning(object message) => Write("[warning] ", message);

        public static void LogWarning(object message, Object context) => Write("[warning] ", message);

        public static void LogError(object message) => Write("[error] ", message);

        public static void LogError(object message, Object context) => Write("[error] ", message);

        public static void LogException(Exception exception) => Write("[exception] ", exception);

        public static void LogException(Exception exception, Object context) => Write("[exception] ", exception);

        public static void Assert(bool condition, object message = null)
        {
            if (!condition)
            {
                Write("[assert] ", message ?? "Assertion failed");
            }
        }
    }
}
