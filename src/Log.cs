/*
 * Writes timestamped, level-tagged lines to a per-user log file through the single Instance, and
 * does nothing while the static Enabled flag is off.
 */
using System;
using System.IO;

namespace BellaRex
{
    /// <summary>
    /// The add-in's log: a timed line a call, appended to Filename while Enabled.
    /// </summary>
    public class Log
    {
        public static string Filename = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BellaRex", "BellaRex.log");
        public static bool Enabled;
        public static readonly Log Instance = new Log();

        public void Debug(string message) { Write("DEBUG", message); }

        public void Error(string message) { Write("ERROR", message); }

        private void Write(string level, string message)
        {
            if (!Enabled) return;
            // The lock on the shared Instance keeps two threads from interleaving their appends.
            // The folder is created first because AppendAllText creates a missing file but not a
            // missing folder.
            lock (this)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(Filename)));
                File.AppendAllText(Filename, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
            }
        }
    }
}
