using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Client.Common.Base;
using Lib.Log;

namespace Client.Service.WcfService
{
    /// <summary>
    /// The client's local data, kept in files beside the log: a key/value store of the user's
    /// choices and the history of translations, one JSON line an event.
    /// </summary>
    public class LocalClientService
    {
        private static readonly object Sync = new object();
        private static string StorePath => Path.Combine(Log.Folder, "settings.json");
        private static string HistoryPath => Path.Combine(Log.Folder, "history.jsonl");

        public static string GetDicStrsTableData(string key)
        {
            lock (Sync)
            {
                return ReadStore().TryGetValue(key, out var value) ? value : null;
            }
        }

        public static void SetDicStrsTableData(string key, string value)
        {
            lock (Sync)
            {
                var store = ReadStore();
                store[key] = value;
                Directory.CreateDirectory(Log.Folder);
                File.WriteAllText(StorePath, JsonSerializer.Serialize(store));
            }
        }

        private static Dictionary<string, string> ReadStore()
        {
            return File.Exists(StorePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StorePath))
                : new Dictionary<string, string>();
        }

        /// <summary>
        /// Records that a translation of sourcePath started; returns the line written.
        /// </summary>
        public static string RecordLocalEvent(string type, string sourcePath)
        {
            return AddLocalEvent(type, "Start", sourcePath, null, null);
        }

        public static void SuccessedLocalEvent(string targetPath, string sourcePath, string type)
        {
            AddLocalEvent(type, "Successed", sourcePath, targetPath, null);
        }

        /// <summary>
        /// Ends the translation that started last as status ("Canceled" or "Failed").
        /// </summary>
        public static void CancelOrFailedLocalEvent(string status, string type, Exception ex)
        {
            AddLocalEvent(type, status, null, null, ex?.Message);
        }

        private static string AddLocalEvent(string type, string status, string sourcePath, string targetPath, string message)
        {
            var line = JsonSerializer.Serialize(new
            {
                Time = DateTime.Now,
                Type = type,
                Status = status,
                SourcePath = sourcePath,
                TargetPath = targetPath,
                Message = message
            });
            lock (Sync)
            {
                Directory.CreateDirectory(Log.Folder);
                File.AppendAllText(HistoryPath, line + Environment.NewLine);
            }
            return line;
        }

        /// <summary>
        /// The user's message for a server error: the string that arg names where it names one,
        /// else the string for name (formatted with arg when given), else a generic one.
        /// </summary>
        public static string IsServerException(string name, string arg = null)
        {
            var language = LangHelper.Language;
            var argText = arg == null ? null : language.GetString(arg);
            if (argText != null) return argText;
            var text = language.GetString("StringError_" + name);
            if (text == null) return language.StringError_Server;
            return arg == null ? text : string.Format(text, arg);
        }
    }
}
