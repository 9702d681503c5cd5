/*
 * Tests of the module's dialogs: SelectLangViewModel's OK and Cancel commands, TestViewViewModel
 * raising its memories-and-files request, and RequestViewHelper's confirm and info prompts. The
 * prompts are observed through a DialogHost subscribed to the shared confirm request.
 */
using Client.Controls;
using Client.Controls.Base;
using Client.Controls.ViewModel;
using Client.Modules.LoginV2.ViewModels;
using Xunit;

namespace Client.Modules.LoginV2.Tests
{
    public class DialogTests
    {
        [Fact]
        public void SelectLangConfirmsOrCancelsItsDialog()
        {
            using var host = new DialogHost();
            var notification = new CallBackNotification();
            // Records notification.Confirmed at each FinishInteraction call, so the array shows OK
            // closing with true and Cancel with false.
            var confirmedWhenFinished = new bool?[2];
            var finished = 0;
            var viewModel = new SelectLangViewModel
            {
                Notification = notification,
                FinishInteraction = () => confirmedWhenFinished[finished++] = notification.Confirmed
            };

            viewModel.OKCommand.Execute(null);
            // OK alone shows no prompt. Only after Cancel does exactly one OK-only prompt come
            // through the host.
            Assert.Empty(host.Shown);
            viewModel.CancelCommand.Execute(null);

            Assert.Equal(new bool?[] { true, false }, confirmedWhenFinished);
            var (shown, _) = Assert.Single(host.Shown);
            Assert.Equal("ASDASD", shown.Content);
            Assert.Equal(ConfirmType.OK, shown.Para);
        }

        [Fact]
        public void TestViewRaisesTheMemoriesAndFilesDialog()
        {
            var viewModel = new TestViewViewModel();
            ICallBackNotification raised = null;
            viewModel.CallMemoriesAndFilesRequest.Raised += (s, e) =>
            {
                raised = (ICallBackNotification) e.Context;
                // Calls back at once, as a dialog that closes immediately would.
                e.Callback();
            };

            viewModel.TestCommand.Execute(null);

            Assert.Equal("MemoriesAndFiles", raised.MessageTag);
            Assert.Equal("Arg.Title", raised.Title);
            Assert.Equal("Arg.Para", raised.Para);
        }

        [Fact]
        public void ConfirmReturnsAtOnceAndRunsTheAnswersAction()
        {
            using var host = new DialogHost();
            var ran = "";

            RequestViewHelper.Confirm("Go on?", () => ran += "ok", () => ran += "cancel");
            RequestViewHelper.Confirm("Really?", () => ran += "ok", () => ran += "cancel");
            RequestViewHelper.Info("Done.");

            // Confirm does not block: no action runs until a shown prompt closes. The action then
            // follows that prompt's Confirmed value, so true gives ok and an unset value gives
            // cancel.
            Assert.Equal("", ran);
            Assert.Equal(new object[] { ConfirmType.OKCancel, ConfirmType.OKCancel, ConfirmType.OK },
                host.Shown.ConvertAll(s => s.Notification.Para));
            host.Shown[0].Notification.Confirmed = true;
            host.Shown[0].Close();
            host.Shown[1].Close();
            Assert.Equal("okcancel", ran);
        }
    }
}
