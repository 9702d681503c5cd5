using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Client.Common;
using Client.Controls.Base;
using Client.Controls.ViewModel;
using Client.Modules.Components.Models;
using Client.Modules.LoginV2.ViewModels;
using Client.Service.StaticService;
using Core.ClientService.Client;
using Lib.Log;
using Prism.Interactivity.InteractionRequest;
using Xunit;

// The module keeps static state (the cache, the messenger, the local store, the server proxy).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Modules.LoginV2.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// Keeps the local store and the log of a test run apart from the user's.
        /// </summary>
        [ModuleInitializer]
        internal static void UseOwnDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("loginv2-tests").FullName);
        }

        /// <summary>
        /// What the shell does after login: the user's languages and the server connection.
        /// </summary>
        public static void SignIn(params string[] codes)
        {
            CacheService.Current.Flags = codes.Select(code => new FlagModel { LangCode = code }).ToList();
            CacheService.Current.AllFlags = codes.Select(code => new FlagModel { LangCode = code }).ToList();
            ClientManager.Proxy = new Stubs.TranslateServer();
        }

        public static string WriteFile(string folder, string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        public static TranslateModel Model(string sourcePath, string sourceLang = "en", string targetLang = "zh")
        {
            return new TranslateModel
            {
                SourcePath = sourcePath,
                SourceLang = sourceLang,
                TargetLang = targetLang,
                TranslateMode = "faster",
                DoubleLangType = "None",
                IsDetectSource = true,
                IsCountinueTransWhenDetectSourceWrong = true
            };
        }

        /// <summary>
        /// Starts the translation as the shell does and waits for its AllComplete message.
        /// </summary>
        public static async Task Translate(TranslateViewModel viewModel, params TranslateModel[] models)
        {
            var allComplete = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            MessageReceiver.MessageReceive(viewModel, "FilesTranslate_AllComplete", arg => allComplete.TrySetResult(true));
            viewModel.PreparedTranslateModels = models;
            viewModel.Loaded();
            await allComplete.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }

        /// <summary>
        /// Runs action on the first message of that name for which condition holds.
        /// </summary>
        public static void OnFirst(string message, Func<bool> condition, Action action)
        {
            var done = 0;
            MessageReceiver.MessageReceive(action, message, arg =>
            {
                if (condition() && Interlocked.Exchange(ref done, 1) == 0) action();
            });
        }

        public static async Task WaitUntil(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < until)
            {
                await Task.Delay(10);
            }
            Assert.True(condition());
        }

        public static int HistoryCount()
        {
            return ReadHistory().Count;
        }

        /// <summary>
        /// The events of the local translation history written after the first count.
        /// </summary>
        public static List<JsonElement> HistorySince(int count)
        {
            return ReadHistory().Skip(count).ToList();
        }

        private static List<JsonElement> ReadHistory()
        {
            var path = Path.Combine(Log.Folder, "history.jsonl");
            return File.Exists(path)
                ? File.ReadAllLines(path).Select(line => JsonDocument.Parse(line).RootElement).ToList()
                : new List<JsonElement>();
        }
    }

    /// <summary>
    /// Shows RequestViewHelper's dialogs as the shell's view would, answering each with answer
    /// when one is given; otherwise leaves it open.
    /// </summary>
    internal sealed class DialogHost : IDisposable
    {
        private readonly Func<ICallBackNotification, bool> _answer;

        public DialogHost(Func<ICallBackNotification, bool> answer = null)
        {
            _answer = answer;
            RequestViewHelper.ConfirmRequest.Raised += OnRaised;
        }

        public List<(ICallBackNotification Notification, Action Close)> Shown { get; } = new List<(ICallBackNotification, Action)>();

        private void OnRaised(object sender, InteractionRequestedEventArgs e)
        {
            var notification = (ICallBackNotification) e.Context;
            lock (Shown) Shown.Add((notification, e.Callback));
            if (_answer != null)
            {
                notification.Confirmed = _answer(notification);
                e.Callback();
            }
        }

        public void Dispose()
        {
            RequestViewHelper.ConfirmRequest.Raised -= OnRaised;
        }
    }
}
