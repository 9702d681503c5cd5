/*
 * Tests of AutoCheckLangViewModel's choice of source and target language for text translation,
 * driven through its commands, the module's messenger and the local key-value store. Each test
 * signs in with the user languages en, zh and ja, then seeds three stored keys before Init, so the
 * view model restores its choice or falls back from them. The checks cover detecting the text's
 * language, restoring and persisting the choice, fixing a source, swapping, drag-to-translate
 * messages and rebuilding the display name after the UI language changes.
 */
using System.Collections.Generic;
using System.Dynamic;
using Client.Common;
using Client.Common.Base;
using Client.Controls.Base;
using Client.Modules.LoginV2.Views;
using Client.Service.StaticService;
using Client.Service.WcfService;
using Xunit;
using static Client.Modules.LoginV2.Tests.TestSupport;

namespace Client.Modules.LoginV2.Tests
{
    public class AutoCheckLangViewModelTests
    {
        /// <summary>
        /// These are the store keys the view model reads in Init; the tests also read them back to
        /// see what it persisted.
        /// </summary>
        private const string ModeKey = "TextTranslateAutoCheckSourceLangType";
        private const string SourceKey = "SourceTextLangCode";
        private const string TargetKey = "TargetTextLangCode";

        public AutoCheckLangViewModelTests()
        {
            // xUnit builds a new instance for each test, so every test starts signed in with en,
            // zh, ja in that order. Langs[2] and the fallback codes below rely on this order.
            SignIn("en", "zh", "ja");
        }

        /// <summary>
        /// Seeds all three keys before constructing the view model, because Init reads them.
        /// </summary>
        private static AutoCheckLangViewModel Start(string mode, string source, string target)
        {
            LocalClientService.SetDicStrsTableData(ModeKey, mode);
            LocalClientService.SetDicStrsTableData(SourceKey, source);
            LocalClientService.SetDicStrsTableData(TargetKey, target);
            var viewModel = new AutoCheckLangViewModel();
            viewModel.Init();
            return viewModel;
        }

        [Fact]
        public void AutoCheckDetectsTheTextsLanguageAndMovesAnEqualTarget()
        {
            var viewModel = Start("AutoCheck", "en", "ja");
            // Kana makes detection pick ja, which equals the stored target. The test therefore
            // expects the target to move to en.
            viewModel.TransText = "こんにちは";

            viewModel.SetDisplayCommand.Execute("AutoCheck");

            Assert.Same(viewModel.AutoCheckModel, viewModel.SourceLang);
            Assert.Equal("ja", viewModel.SourceLang.LangCode);
            // In auto-check mode the display name is the auto-detect label followed by the
            // detected language's name in parentheses.
            Assert.Equal($"{LangHelper.Language.StringView_AutoDetective}(Japanese)", viewModel.DisplayName);
            Assert.Equal("en", viewModel.TargetLang.LangCode);
        }

        [Fact]
        public void InitRestoresTheStoredChoiceOrFallsBackToTheFirstLanguages()
        {
            var restored = Start("TextCode", "zh", "ja");

            Assert.Equal(AutoCheckType.TextCode, restored.AutoCheckType);
            Assert.Equal("zh", restored.SourceLang.LangCode);
            Assert.Equal("ja", restored.TargetLang.LangCode);
            Assert.Equal("Chinese", restored.DisplayName);

            // The mode is empty, the source xx is not a user language and the target is empty. The
            // test expects AutoCheck mode, a zh target and all three keys rewritten with these
            // fallbacks, including en as the source.
            var fallback = Start("", "xx", "");

            Assert.Equal(AutoCheckType.AutoCheck, fallback.AutoCheckType);
            Assert.Same(fallback.AutoCheckModel, fallback.SourceLang);
            Assert.Equal("zh", fallback.TargetLang.LangCode);
            Assert.Equal(new[] { "AutoCheck", "en", "zh" }, new[]
            {
                LocalClientService.GetDicStrsTableData(ModeKey),
                LocalClientService.GetDicStrsTableData(SourceKey),
                LocalClientService.GetDicStrsTableData(TargetKey)
            });

            // The stored source fr is not a user language, so the source falls back to en. That
            // equals the stored target en, so the target moves to zh and is written back.
            var sameAsFallback = Start("TextCode", "fr", "en");

            Assert.Equal("en", sameAsFallback.SourceLang.LangCode);
            Assert.Equal("zh", sameAsFallback.TargetLang.LangCode);
            Assert.Equal("zh", LocalClientService.GetDicStrsTableData(TargetKey));
        }

        [Fact]
        public void ChoosingALanguageFixesTheSource()
        {
            var viewModel = Start("AutoCheck", "en", "zh");

            // Langs[2] is ja because of the sign-in order. Choosing a language leaves auto-check
            // mode and persists its code.
            viewModel.SetDisplayCommand.Execute(viewModel.Langs[2]);

            Assert.Equal(AutoCheckType.TextCode, viewModel.AutoCheckType);
            Assert.Same(viewModel.Langs[2], viewModel.SourceLang);
            Assert.Equal("Japanese", viewModel.DisplayName);
            Assert.Equal("ja", LocalClientService.GetDicStrsTableData(SourceKey));

            // A fresh view model is built without reseeding, which shows the choice was stored and
            // not only held in memory.
            var restarted = new AutoCheckLangViewModel();
            restarted.Init();
            Assert.Equal(AutoCheckType.TextCode, restarted.AutoCheckType);
            Assert.Equal("ja", restarted.SourceLang.LangCode);
        }

        [Fact]
        public void TextThatCannotBePlacedClearsTheSource()
        {
            var noDetect = 0;
            // Counts ShowNoDetect messages. Digits and punctuation carry no language, so detection
            // should fail and raise exactly one.
            MessageReceiver.MessageReceive(this, "ShowNoDetect", arg => noDetect++);
            var viewModel = Start("TextCode", "en", "zh");
            // This is checked before the change, so the later False shows that losing the source
            // is what disables swapping.
            Assert.True(viewModel.ExChangedLangCommand.CanExecute(null));
            viewModel.TransText = "12345 !?";

            viewModel.SetDisplayCommand.Execute("AutoCheck");

            Assert.Null(viewModel.SourceLang);
            Assert.Equal(1, noDetect);
            Assert.False(viewModel.ExChangedLangCommand.CanExecute(null));
        }

        [Fact]
        public void ExChangeSwapsSourceAndTarget()
        {
            var viewModel = Start("TextCode", "zh", "ja");

            viewModel.ExChangedLangCommand.Execute(null);

            Assert.Equal("ja", viewModel.SourceLang.LangCode);
            Assert.Equal("zh", viewModel.TargetLang.LangCode);
        }

        [Fact]
        public void DragSetsBothLanguagesAndAUiLanguageChangeRebuildsTheName()
        {
            var viewModel = Start("AutoCheck", "en", "zh");
            var ended = new List<object>();
            MessageReceiver.MessageReceive(this, "SetDragLangEnd", arg => ended.Add(arg));
            // The drag message's argument is read dynamically for SourceCode and TargetCode, so an
            // ExpandoObject serves as it.
            dynamic drag = new ExpandoObject();
            drag.SourceCode = "ja";
            drag.TargetCode = "en";

            MessageBase.NotifyObject("DragGetWordsToTranslate", drag);

            Assert.Equal("ja", viewModel.SourceLang.LangCode);
            Assert.Equal("en", viewModel.TargetLang.LangCode);
            // Handling the drag also marks the cache as drag-translating and sends the same object
            // back in SetDragLangEnd.
            Assert.True(CacheService.Current.IsDragToTranslating);
            Assert.Contains(drag, ended);

            // A target outside the user's languages leaves nothing to swap with.
            drag.TargetCode = "fr";
            MessageBase.NotifyObject("DragGetWordsToTranslate", drag);
            Assert.Null(viewModel.TargetLang);
            Assert.False(viewModel.ExChangedLangCommand.CanExecute(null));

            var language = LangHelper.Language;
            // Replaces the shared static language table so that ja's name changes; the finally
            // restores it for the other tests.
            LangHelper.Language = new Language { StringLang_ja = "Nihongo" };
            try
            {
                MessageBase.Notify("UpdateUILangFromTest");
                Assert.Equal("Nihongo", viewModel.DisplayName);
            }
            finally
            {
                LangHelper.Language = language;
            }
        }
    }
}
