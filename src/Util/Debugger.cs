using UnityEngine;

namespace Util
{
    /// <summary>
    /// Tagged logging to the Unity console. Each line starts with the context and process, for
    /// example "[Session][Action] Sword mine swing".
    /// </summary>
    public static class Debugger
    {
        /// <summary>
        /// Logs under the default context (Application) and process (Info).
        /// </summary>
        public static void Logger(string message)
        {
            Logger(message, ContextDebug.Application, Process.Info);
        }

        public static void Logger(string message, Process process)
        {
            Logger(message, ContextDebug.Application, process);
        }

        public static void Logger(string message, ContextDebug context, Process process)
        {
            Debug.Log($"[{context}][{process}] {message}");
        }
    }
}
