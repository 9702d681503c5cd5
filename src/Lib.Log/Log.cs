/*
 * Appends lines with a millisecond timestamp to client.log in the per-user local data folder,
 * creating the folder on every call. A static lock serializes writers in this process, so lines
 * from concurrent threads don't interleave.
 */
using System;
using System.IO;

namespace Lib.Log
{
    public static class Log
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// The client's local data folder: the log and the local store.
        /// </summary>
        public static string Folder { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Client");

        public static void Info(string message)
        {
            lock (Sync)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Path.Combine(Folder, "client.log"), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
        }
    }
}
