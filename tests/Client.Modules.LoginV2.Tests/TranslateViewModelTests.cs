/*
 * Tests of TranslateViewModel's file translation, run against the stub translation server. Each
 * test starts a batch through TestSupport.Translate, which waits for the AllComplete message. It
 * then checks the models' statuses and output paths, the messages sent, the local history file and
 * the dialogs caught by a DialogHost. Cancel and restart are injected from the first progress-step
 * message. The constructor signs in with en, zh and ja and stores that output goes beside the
 * source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Client.Common;
using Client.Common.Base;
using Client.EntityModels.Enums;
using Client.EntityModels.Login;
using Client.Modules.Components.Enums;
using Client.Modules.LoginV2.Enums;
using Client.Modules.LoginV2.ViewModels;
using Client.Service.StaticService;
using Client.Service.WcfService;
using Xunit;
using static Client.Modules.LoginV2.Tests.TestSupport;

namespace Client.Modules.LoginV2.Tests
{
    public class TranslateViewModelTests
    {
        /// <summary>
        /// xUnit constructs the class for each test, so every test gets its own temporary folder,
        /// and same-named files in different tests do not collide.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

        public TranslateViewModelTests()
        {
            SignIn("en", "zh", "ja");
            // Makes the source's own folder the default output location; the output-location test
            // changes this key and sets it back.
            LocalClientService.SetDicStrsTableData("IsSourceFileLocation", "True");
        }

        /// <summary>
        /// This is the expected end-of-batch dialog text: the localized summary with the counts of
        /// done, failed and cancelled files, in that order.
        /// </summary>
        private static string Summary(int done, int failed, int cancelled)
        {
            return string.Format(LangHelper.Language.StringCode_Successed, done, failed, cancelled);
        }

        [Fact]
        public async Task TranslatesOneFile()
        {
            var messages = new List<string>();
            // Subscribes to every notification name in the view model's enum, so the order of
            // messages over the run can be checked.
            foreach (var name in Enum.GetNames<TranslateViewModel.NotifyFileTranslateType>())
            {
                MessageReceiver.MessageReceive(this, name, arg => { lock (messages) messages.Add(name); });
            }
            // History is appended across tests, so only the events after this count belong to this
            // run.
            var history = HistoryCount();
            // Set before the run, so the later False shows the view model clearing the flag when
            // the batch ends.
            CacheService.Current.IsBatchTranslate = true;
            var model = Model(WriteFile(_folder, "a.txt", "Hello world"));
            var viewModel = new TranslateViewModel();

            await Translate(viewModel, model);

            Assert.Equal(TranslateStatus.翻译完毕, model.Status);
            // The stub server copies the source, so the output holds the input text unchanged.
            Assert.Equal("Hello world", File.ReadAllText(model.TargetPath));
            Assert.Equal(TransFileType.Txt, model.CompleteFileType);
            Assert.Equal(TransFileType.Txt, Assert.IsType<UILogedMenuModel>(viewModel.UIModel).FileType);
            Assert.False(CacheService.Current.IsBatchTranslate);
            var ended = HistorySince(history).Last();
            Assert.Equal("Successed", ended.GetProperty("Status").GetString());
            Assert.Equal(model.TargetPath, ended.GetProperty("TargetPath").GetString());
            Assert.Equal("FilesTranslate_StartFiles", messages.First());
            Assert.Contains("FilesTranslate_Successed", messages);
            Assert.Equal("FilesTranslate_AllComplete", messages.Last());
        }

        [Fact]
        public async Task BatchGoesOnPastAMissingFileAndSumsUp()
        {
            // Answers every prompt with true, so the end-of-batch summary closes at once and is
            // recorded.
            using var host = new DialogHost(n => true);
            var models = new[]
            {
                Model(WriteFile(_folder, "a.txt", "one")),
                Model(Path.Combine(_folder, "missing.txt")),
                Model(WriteFile(_folder, "c.txt", "three"))
            };

            var viewModel = new TranslateViewModel();
            await Translate(viewModel, models);

            // The missing file fails with a message, yet the file after it still translates, and
            // the summary counts 2 done, 1 failed and 0 cancelled.
            Assert.Equal(new[] { TranslateStatus.翻译完毕, TranslateStatus.错误, TranslateStatus.翻译完毕 }, models.Select(m => m.Status));
            Assert.False(string.IsNullOrEmpty(models[1].Message));
            Assert.True(File.Exists(models[2].TargetPath));
            Assert.Equal(Summary(2, 1, 0), host.Shown.Single().Notification.Content);

            // The next batch starts its ring's complete type afresh, so the ring sees it finish.
            var completeTypes = new List<TranslateCompleteType>();
            // The same view model is reused. The expected None then MutilComplete shows the
            // complete type being reset when the second batch starts, before the batch reports a
            // multi-file completion.
            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "TranslateCompleteType") completeTypes.Add(viewModel.TranslateCompleteType);
            };
            await Translate(viewModel, Model(WriteFile(_folder, "d.txt", "four")), Model(WriteFile(_folder, "e.txt", "five")));
            Assert.Equal(new[] { TranslateCompleteType.None, TranslateCompleteType.MutilComplete }, completeTypes);
        }

        [Fact]
        public async Task CancelStopsTheBatchOrJustTheRunningFile()
        {
            using var host = new DialogHost(n => true);
            var all = Enumerable.Range(0, 3).Select(i => Model(WriteFile(_folder, $"all{i}.txt", "text"))).ToArray();
            // The global CancelTranslate message at the first progress step stops all three files,
            // and none of them gets a target path.
            OnFirst("FilesTranslate_CS_MergeTranslateStep", () => true, () => MessageBase.Notify("CancelTranslate"));

            await Translate(new TranslateViewModel(), all);

            Assert.All(all, m => Assert.Equal(TranslateStatus.已取消, m.Status));
            Assert.All(all, m => Assert.Null(m.TargetPath));

            var one = Enumerable.Range(0, 3).Select(i => Model(WriteFile(_folder, $"one{i}.txt", "text"))).ToArray();
            var viewModel = new TranslateViewModel();
            // Here only the second file's own CancelCommand runs, once it is the running model, so
            // the first and third still finish. The two summaries read 0/0/3 and 2/0/1.
            OnFirst("FilesTranslate_CS_MergeTranslateStep", () => viewModel.TranslateModel == one[1], () => one[1].CancelCommand.Execute(null));

            await Translate(viewModel, one);

            Assert.Equal(new[] { TranslateStatus.翻译完毕, TranslateStatus.已取消, TranslateStatus.翻译完毕 }, one.Select(m => m.Status));
            Assert.Equal(new[] { Summary(0, 0, 3), Summary(2, 0, 1) }, host.Shown.Select(s => s.Notification.Content));
        }

        [Fact]
        public async Task WrongSourceLanguageAsksToTranslateFromTheDetectedOne()
        {
            // Japanese text with the default en source is refused by detection. The prompt,
            // answered yes, retries the file from ja, which may finish after AllComplete, hence
            // WaitUntil.
            var japanese = Model(WriteFile(_folder, "ja.txt", "こんにちは、世界"));
            using (var host = new DialogHost(n => true))
            {
                await Translate(new TranslateViewModel(), japanese);
                await WaitUntil(() => japanese.Status == TranslateStatus.翻译完毕);

                Assert.Equal(string.Format(LangHelper.Language.StringMsg_CheckTranslateLangResult, "Japanese"),
                    host.Shown.Single().Notification.Content);
                Assert.Equal("ja", japanese.SourceLang);
                Assert.True(File.Exists(japanese.TargetPath));
            }

            var refused = Model(WriteFile(_folder, "ja2.txt", "こんにちは"));
            var history = HistoryCount();
            // Answering no leaves the file untranslated with no output, and the last history event
            // is Canceled.
            using (new DialogHost(n => false))
            {
                await Translate(new TranslateViewModel(), refused);
            }
            Assert.NotEqual(TranslateStatus.翻译完毕, refused.Status);
            Assert.Null(refused.TargetPath);
            Assert.Equal("Canceled", HistorySince(history).Last().GetProperty("Status").GetString());

            // The batch goes on while the prompt is open; the answer retries the file that asked.
            var asked = Model(WriteFile(_folder, "ja3.txt", "こんにちは"));
            var next = Model(WriteFile(_folder, "en3.txt", "Hello"));
            // No answer is given, so the prompt stays open while the batch finishes the next file.
            // The test then confirms and closes that first prompt itself, which retries only the
            // file that asked, and next keeps en.
            using (var host = new DialogHost())
            {
                await Translate(new TranslateViewModel(), asked, next);
                var (prompt, close) = host.Shown.First();
                prompt.Confirmed = true;
                close();
                await WaitUntil(() => asked.Status == TranslateStatus.翻译完毕);
            }
            Assert.Equal("en", next.SourceLang);

            // Russian is detected but is not among en, zh and ja, so the file fails with that
            // message and no prompt is shown.
            var russian = Model(WriteFile(_folder, "ru.txt", "Привет, мир"));
            await Translate(new TranslateViewModel(), russian);
            Assert.Equal(TranslateStatus.错误, russian.Status);
            Assert.Equal(string.Format(LangHelper.Language.StringError_DetectNotLanguageInUserLanguages, "Russian"), russian.Message);

            // Chinese is detected but equals the target zh, so the file fails because source and
            // target would be the same.
            var chinese = Model(WriteFile(_folder, "zh.txt", "你好，世界"));
            await Translate(new TranslateViewModel(), chinese);
            Assert.Equal(TranslateStatus.错误, chinese.Status);
            Assert.Equal(LangHelper.Language.StringView_SourceAndTargetIsNotBeSame, chinese.Message);
        }

        [Fact]
        public async Task RestartEndsTheTranslationAsFailedAndCornerStatusIsTaken()
        {
            var history = HistoryCount();
            var viewModel = new TranslateViewModel();
            // The restart request comes at the first step. The test expects a Failed history event
            // whose message is the restart message's name.
            OnFirst("FilesTranslate_CS_MergeTranslateStep", () => true, () => MessageBase.Notify("RestartToStopTranslate"));

            await Translate(viewModel, Model(WriteFile(_folder, "a.txt", "text")));

            Assert.Contains(HistorySince(history), e => e.GetProperty("Status").GetString() == "Failed"
                && e.GetProperty("Message").GetString() == "RestartToStopTranslate");

            var changed = new List<string>();
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Sent after the run to show that the view model still handles the corner-status
            // message and raises CornerType.
            MessageBase.Notify("UpdateCornerStatus", "None");
            Assert.Contains("CornerType", changed);
        }

        [Fact]
        public async Task GetFileTypeTakesAPathOrAnExtension()
        {
            var viewModel = new TranslateViewModel();
            // The translation runs first, so GetFileType is called on a loaded view model.
            await Translate(viewModel, Model(WriteFile(_folder, "a.txt", "text")));

            // Accepts a full path or a bare extension and ignores case (.PDF). It maps .htm to
            // Html and gives Universal for an unknown extension.
            Assert.Equal(TransFileType.Pdf, viewModel.GetFileType("/docs/report.PDF"));
            Assert.Equal(TransFileType.Word, viewModel.GetFileType(".docx"));
            Assert.Equal(TransFileType.Universal, viewModel.GetFileType(".xyz"));
            Assert.Equal(TransFileType.Html, viewModel.GetFileType(".htm"));
        }

        [Fact]
        public async Task OutputGoesBesideTheSourceOrToTheStoredOrTheModelsFolder()
        {
            var stored = Directory.CreateTempSubdirectory().FullName;
            var own = Directory.CreateTempSubdirectory().FullName;
            // The stored folder is expected to be used only while IsSourceFileLocation is False.
            LocalClientService.SetDicStrsTableData("TranslatePath", stored);

            var beside = Model(WriteFile(_folder, "beside.txt", "text"));
            await Translate(new TranslateViewModel(), beside);

            LocalClientService.SetDicStrsTableData("IsSourceFileLocation", "False");
            var toStored = Model(WriteFile(_folder, "stored.txt", "text"));
            await Translate(new TranslateViewModel(), toStored);

            // Set back to True, so the third file tests a model's own folder against the
            // beside-source default.
            LocalClientService.SetDicStrsTableData("IsSourceFileLocation", "True");
            var toOwn = Model(WriteFile(_folder, "own.txt", "text"));
            // The model's own TranslateDir is expected to win even while IsSourceFileLocation is
            // True.
            toOwn.TranslateDir = own;
            await Translate(new TranslateViewModel(), toOwn);

            Assert.Equal(_folder, Path.GetDirectoryName(beside.TargetPath));
            Assert.Equal(stored, Path.GetDirectoryName(toStored.TargetPath));
            Assert.Equal(own, Path.GetDirectoryName(toOwn.TargetPath));
        }
    }
}
