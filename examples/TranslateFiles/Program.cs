// Translates files through TranslateViewModel, doing the client shell's part: the user's languages,
// the server connection (the stand-in in stubs/TranslateServer) and the dialogs.
// Usage: TranslateFiles <source code> <target code> <file>...
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Client.Common;
using Client.Controls;
using Client.Controls.Base;
using Client.Controls.ViewModel;
using Client.EntityModels.Enums;
using Client.Modules.Components.Models;
using Client.Modules.LoginV2.ViewModels;
using Client.Service.StaticService;
using Core.ClientService.Client;
using Core.Model;

if (args.Length < 3)
{
    Console.Error.WriteLine("Usage: TranslateFiles <source code> <target code> <file>...");
    return 2;
}

var codes = Enum.GetNames<LanguageType>().Skip(1).ToList();
CacheService.Current.Flags = codes.Select(code => new FlagModel { LangCode = code }).ToList();
CacheService.Current.AllFlags = codes.Select(code => new FlagModel { LangCode = code }).ToList();
ClientManager.Proxy = new Stubs.TranslateServer();

var retrying = false;
RequestViewHelper.ConfirmRequest.Raised += (sender, e) =>
{
    var notification = (ICallBackNotification) e.Context;
    Console.WriteLine(notification.Content);
    notification.Confirmed = true;
    if ((ConfirmType) notification.Para == ConfirmType.OKCancel)
    {
        Console.Write("[y/n] ");
        notification.Confirmed = retrying = Console.ReadLine()?.Trim().ToLower() == "y";
    }
    e.Callback();
};

var viewModel = new TranslateViewModel();
TaskCompletionSource allComplete = null;
MessageReceiver.MessageReceive(viewModel, "FilesTranslate_AllComplete", arg => allComplete.TrySetResult());

// One file at a time: a retry in the wrong-language dialog goes on after the view model has ended
// its run, and the next run must not start before it has ended.
foreach (var path in args.Skip(2))
{
    var model = new TranslateModel
    {
        SourcePath = Path.GetFullPath(path),
        SourceLang = args[0],
        TargetLang = args[1],
        TranslateMode = "faster",
        DoubleLangType = "None",
        IsDetectSource = true,
        IsCountinueTransWhenDetectSourceWrong = true
    };
    allComplete = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    retrying = false;
    viewModel.PreparedTranslateModels = new[] { model };
    viewModel.Loaded();
    await allComplete.Task;
    while (retrying && model.Status == TranslateStatus.翻译中)
    {
        await Task.Delay(50);
    }
    Console.WriteLine($"{path}: {model.Status} {model.TargetPath} {model.Message}");
}
return 0;
