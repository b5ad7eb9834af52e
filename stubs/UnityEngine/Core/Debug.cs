// Stand-in for UnityEngine: Debug (log lines to standard output; drawing is a no-op)
using System;

namespace UnityEngine
{
    /// <summary>
    /// Writes are plain console lines: warnings, errors and exceptions get a text prefix, and a
    /// null message prints as Null.
    /// </summary>
    public static class Debug
    {
        static void Write(string prefix, object message) { Console.WriteLine(prefix + (message ?? "Null")); }

        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// Context is ignored here; Unity selects that object when the Console message is clicked.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", (exception.GetType().FullName + ": " + exception.Message + " " + FirstFrame(exception)).Replace("\r", "").Replace("\n", " ")); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        static string FirstFrame(Exception e)
        {
            var st = e.StackTrace;
            if (st == null) return "";
            int i = st.IndexOf('\n');
            return (i < 0 ? st : st.Substring(0, i)).Trim();
        }

        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }
}
