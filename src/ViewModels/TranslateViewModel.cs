/*
 * Translates one or more files through the client service and keeps the view's progress, status
 * and menu UI in step with it. Loaded takes PreparedTranslateModels and either translates a single
 * model directly or walks a batch through TranslateMutli, which awaits TranslateSingle for each
 * model in turn. TranslateSingle builds a TranslateParam in PrepareToTranslate and starts
 * ClientManager.MergeTranslateFileAsync with three progress callbacks and a fresh cancellation
 * token. It then routes the outcome into TransComplete, CanceledAction or HandleTransFailed. These
 * handlers, ToMenuFile and ToMainMenu all share the current TranslateModel, IsLastBatch,
 * IsCanceling and CacheService.Current.IsBatchTranslate, which decide when the menu UI is
 * replaced. Events go out through MessageBase, and InitAggs subscribes to messages such as
 * CancelTranslate that act on the running model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Client.Base;
using Client.Common;
using Client.Common.Base;
using Client.Common.ViewModel;
using Client.Controls.Base;
using Client.EntityModels.Enums;
using Client.EntityModels.Login;
using Client.Modules.Components.Enums;
using Client.Modules.Components.LocalHelper;
using Client.Modules.Components.Models;
using Client.Modules.LoginV2.Enums;
using Client.Modules.LoginV2.Models;
using Client.Service.StaticService;
using Core.ClientService.Client;
using Core.Modules.Model;
using Core.Model;
using Lib.Log;
using NetRpc.Contract;
using Client.Service.WcfService;


namespace Client.Modules.LoginV2.ViewModels
{
    public  class TranslateViewModel : ViewModelBase
    {
        private CornerType _CornerType;
        public CornerType CornerType
        {
            get { return _CornerType; }
            set { _CornerType = value; RaisePropertyChanged("CornerType"); }
        }

        /// <summary>
        /// NotifyFileTranslate publishes only when this is Normal, and the UpdateLangMenusMF
        /// handler in InitAggs acts only when it is MF.
        /// </summary>
        public FromTranslateType FromTranslateType;
        private UIModel _UIModel;
        public UIModel UIModel
        {
            get { return _UIModel; }
            set { _UIModel = value; RaisePropertyChanged("UIModel"); }
        }

        /// <summary>
        /// Set to true by ToMenuFile once a translated file is shown. While it is false,
        /// TranslateMutli and the non-batch branch of ToMainMenu put
        /// CacheService.Current.UIEdgeType back to Menu.
        /// </summary>
        private bool _isHasFile;

        public bool IsHasFile
        {
            get { return _isHasFile; }
            set { _isHasFile = value; RaisePropertyChanged("IsHasFile"); }
        }

        /// <summary>
        /// TranslateMutli sets this to false while a batch item is being translated, and to true
        /// after that item's SingleComplete notification.
        /// </summary>
        private bool _IsCompleteInMutil;

        public bool IsCompleteInMutil
        {
            get { return _IsCompleteInMutil; }
            set { _IsCompleteInMutil = value; RaisePropertyChanged("IsCompleteInMutil"); }
        }

        public RelayCommand DropToMutilTranslateCommand { get; set; }

        private TranslateCompleteType _TranslateCompleteType;

        public TranslateCompleteType TranslateCompleteType
        {
            get { return _TranslateCompleteType; }
            set { _TranslateCompleteType = value; RaisePropertyChanged("TranslateCompleteType"); }
        }

        private FileTransType _FileTransType;

        public FileTransType FileTransType
        {
            get { return _FileTransType; }
            set { _FileTransType = value; RaisePropertyChanged("FileTransType"); }
        }

        /// <summary>
        /// ClearUI empties this collection in place rather than replacing it, so anything bound to
        /// the same instance sees the items removed.
        /// </summary>
        private ObservableCollection<TranslateModel> translateModels;

        public ObservableCollection<TranslateModel> RequestTranslateModels
        {
            get { return translateModels; }
            set { translateModels = value; RaisePropertyChanged("RequestTranslateModels"); }
        }

        private Models.ModelBase _TestModel;
        public Models.ModelBase TestModel
        {
            get { return _TestModel; }
            set { _TestModel = value; RaisePropertyChanged("TestModel"); }
        }

        /// <summary>
        /// Progress of the current split part. It is updated only while SplitCount is above 1, and
        /// reset to 0 after success or failure.
        /// </summary>
        private double _SplitChildPercent;

        public double SplitChildPercent
        {
            get { return _SplitChildPercent; }
            set { _SplitChildPercent = value; RaisePropertyChanged("SplitChildPercent"); }
        }

        /// <summary>
        /// This is 1-based. It starts at 1, ClearUI resets it to 1, and TranslateMutli sets it to i
        /// + 1 for loop index i.
        /// </summary>
        private int _BatchIndex = 1;

        public int BatchIndex
        {
            get { return _BatchIndex; }
            set { _BatchIndex = value; RaisePropertyChanged("BatchIndex"); }
        }

        /// <summary>
        /// Set from the server's split count in SplitCountInfo. TranslateStepInfo resets it to 0 on
        /// any step that is not a Trans step, and TransComplete and HandleTransFailed clear it.
        /// </summary>
        private int _SplitCount;

        public int SplitCount
        {
            get { return _SplitCount; }
            set { _SplitCount = value; RaisePropertyChanged("SplitCount"); }
        }

        private bool _ShowSplitMessage;

        public bool ShowSplitMessage
        {
            get { return _ShowSplitMessage; }
            set { _ShowSplitMessage = value; RaisePropertyChanged("ShowSplitMessage"); }
        }

        private string _SplitMessage;

        public string SplitMessage
        {
            get { return _SplitMessage; }
            set { _SplitMessage = value; RaisePropertyChanged("SplitMessage"); }
        }

        /// <summary>
        /// Set to true by the CancelTranslate message. TranslateMutli reads it before it starts
        /// each item. CanceledAction, ToMenuFile and ToMainMenu treat it like the last batch item,
        /// so the UI is finalised early.
        /// </summary>
        private bool _isCanceling;

        public bool IsCanceling
        {
            get { return _isCanceling; }
            set { _isCanceling = value; RaisePropertyChanged("IsCanceling"); }
        }


        private double _Percent;

        public double Percent
        {
            get { return _Percent; }
            set { _Percent = value; RaisePropertyChanged("Percent"); }
        }

        private int _TotalCount;

        public int TotalCount
        {
            get { return _TotalCount; }
            set { _TotalCount = value; RaisePropertyChanged("TotalCount"); }
        }


        /// <summary>
        /// This is 1-based: TranslateStepInfo stores the step's 0-based child index plus one.
        /// </summary>
        private int _currentSplitIndex;

        public int CurrentSplitIndex
        {
            get { return _currentSplitIndex; }
            set { _currentSplitIndex = value; RaisePropertyChanged("CurrentSplitIndex"); }
        }

        private bool _IsShowEnd;

        public bool IsShowEnd
        {
            get { return _IsShowEnd; }
            set { _IsShowEnd = value; RaisePropertyChanged("IsShowEnd"); }
        }

        public RelayCommand ToNormalCommand { get;  set; }
        public RelayCommand ToSingleCommand { get; set; }
        public RelayCommand ToMultiCommand { get; set; }
        /// <summary>
        /// The model currently being translated. Callbacks, the CancelCommand closure and the
        /// failure handlers read this property rather than a captured parameter, so they act on
        /// whichever model TranslateSingle assigned most recently.
        /// </summary>
        private TranslateModel _TranslateModel;

        public Action TranslateCompleteAction { get; set; }
        public TranslateModel TranslateModel
        {
            get { return _TranslateModel; }
            set { _TranslateModel = value; RaisePropertyChanged("TranslateModel"); }
        }

        /// <summary>
        /// Input for Loaded. ClearUI(true) keeps it so Loaded can still read it after the reset,
        /// and ClearUI() sets it to null.
        /// </summary>
        public IEnumerable<TranslateModel> PreparedTranslateModels { get; set; }
        public LocalClientService LocalClientService { get; set; } = new LocalClientService();

        /// <summary>
        /// The three Relay commands do nothing here. TranslateCompleteAction only raises IsShowEnd.
        /// </summary>
        public TranslateViewModel()
        {
            ToNormalCommand = new RelayCommand(() => { });
            ToSingleCommand = new RelayCommand(() => { });
            ToMultiCommand = new RelayCommand(() => { });
            TranslateCompleteAction = async () => { IsShowEnd = true; };
        }

        /// <summary>
        /// Resets progress, batch and corner state before or after a run. With isstart true,
        /// PreparedTranslateModels survives so that Loaded can read it straight after calling this.
        /// </summary>
        private void ClearUI(bool isstart=false)
        {
           Percent = 0;
           BatchIndex = 1;
           FileTransType = FileTransType.None;
           TranslateCompleteType = TranslateCompleteType.None;
           this.CornerType = CornerType.None;
           IsLastBatch = false;
           if (!isstart)
           {
               PreparedTranslateModels = null;
           }
            if (RequestTranslateModels != null) RequestTranslateModels.Clear();
        }

        /// <summary>
        /// Because this method is async void, callers cannot await it, and control returns to them
        /// at the first await. With one prepared model, batch mode is switched off and TotalCount
        /// and BatchIndex are both 1. With more than one, batch mode is switched on and the models
        /// are copied into RequestTranslateModels for TranslateMutli.
        /// </summary>
        public async void Loaded()
        {
            ClearUI(true);
            if (PreparedTranslateModels.Any())
            {
                if (PreparedTranslateModels.Count() == 1)
                {
                    CacheService.Current.IsBatchTranslate = false;
                    NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_StartFiles);
                    TotalCount = 1;
                    BatchIndex = PreparedTranslateModels.Count();
                    await TranslateSingle(PreparedTranslateModels.Single());
                    // This runs after the single translation has been awaited. It clears
                    // PreparedTranslateModels but keeps TranslateModel, so the SingleComplete
                    // notification below still carries the finished model.
                    ClearUI();
                    NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_SingleComplete, TranslateModel);
                    NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_AllComplete);
                }
                else
                {
                    NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_StartFiles);
                    TotalCount = PreparedTranslateModels.Count();

                    if (!CacheService.Current.IsBatchTranslate)
                    {
                        CacheService.Current.IsBatchTranslate = true;
                    }

                    // TranslateMutli iterates this copy by index, and CanceledAction uses IndexOf
                    // on it to find the items after the current one.
                    RequestTranslateModels = new ObservableCollection<TranslateModel>(PreparedTranslateModels);
                    await TranslateMutli();
                }

            }
        }


        /// <summary>
        /// Translates the batch in sequence: each TranslateSingle is awaited before the next item
        /// starts. Cancellation is checked only at the top of each iteration. An item already
        /// running is stopped through its own token by the CancelTranslate message. Afterwards the
        /// method publishes completion, clears batch mode and, unless every item reached 翻译完毕,
        /// shows a summary.
        /// </summary>
        private async Task TranslateMutli()
        {
            this.FileTransType = FileTransType.Mutil;
  
            IsCanceling = false;
              
            // Records whether the loop ended through the cancel break, so the code after the loop
            // can choose between the MutilComplete state and a Canceled notification.
            var isfromcancel = false;
            for (int i = 0; i < RequestTranslateModels.Count; i++)
            {
                BatchIndex = i+1;

                // Worked example with three files, cancelled during file 2. CancelTranslate sets
                // IsCanceling and cancels file 2's token. CanceledAction then marks file 2 and
                // file 3 as 已取消. At i = 2 this check breaks out before file 3 is started.
                if (IsCanceling&&CacheService.Current.IsBatchTranslate)
                {
                    // IsCompleteWhenCancelMulti is true when the cancel arrived after the current
                    // model had already finished. In that case no token was cancelled and no
                    // failure handler ran, so the UI reset is done here instead.
                    if (IsCompleteWhenCancelMulti)
                    {
                        HandleTransFailed();
                    }

                    isfromcancel = true;
                    IsCanceling = false;
                    break;
                }
                IsCompleteInMutil = false;

                // The flag is raised just before the final item, so TransComplete, ToMenuFile and
                // ToMainMenu replace the UI only for that item. It stays set until ClearUI runs.
                if (i==RequestTranslateModels.Count-1)
                {
                    IsLastBatch = true;
                }

                await TranslateSingle(RequestTranslateModels[i]);

                NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_SingleComplete, TranslateModel);

                IsCompleteInMutil = true;
            }

            if (!isfromcancel)
            {
                TranslateCompleteType = TranslateCompleteType.MutilComplete;
                FileTransType = FileTransType.None;
            }
            else
            {
                NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_Canceled,
                    TranslateModel);
            }

            CacheService.Current.IsBatchTranslate = false;

            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_AllComplete);


            MessageBase.Notify("UpdateLockStatus");
            // A model counts as done only if the success handler in TranslateSingle set it to
            // 翻译完毕. Example with five files, three done, one 错误 and one 已取消: the message is
            // formatted with 3, 1 and 1. Items in any other status fall into none of the three
            // counts.
            var isAllTranslated = RequestTranslateModels.All(X => X.Status == TranslateStatus.翻译完毕);
            if (!IsHasFile)
            {
                CacheService.Current.UIEdgeType = EdgeType.Menu;
            }
           

            if (!isAllTranslated)
            {
               var canceled = RequestTranslateModels.Count(X => X.Status == TranslateStatus.已取消);
               var failed = RequestTranslateModels.Count(X => X.Status == TranslateStatus.错误);
               var ok = RequestTranslateModels.Count(X => X.Status == TranslateStatus.翻译完毕);
              var msg = string.Format(LangHelper.Language.StringCode_Successed, ok, failed, canceled);
                RequestViewHelper.Info(msg);
            }
        }

        /// <summary>
        /// Fills SplitMessage with the split count and shows it. PrismAsyncHelper.DelayAction is
        /// then given the action that hides it again.
        /// </summary>
        public void ShowAutoSplitMessage()
        {
            SplitMessage =string.Format(LangHelper.Language.StringLabel_FileTooLarge,SplitCount);
            ShowSplitMessage = true;
            PrismAsyncHelper.DelayAction(() => { ShowSplitMessage = false; }, 10);
        }

        /// <summary>
        /// Makes the given model current, installs its CancelCommand and builds the request
        /// parameters. It creates a new CancellationTokenSource and awaits MergeTranslateFileAsync
        /// through ExecuteRequestTask. The result lambda handles a returned target path, and the
        /// exception lambda sorts failures into language-mismatch, cancellation, timeout and
        /// generic cases. Every exception path marks the model IsComplete.
        /// </summary>
        private async Task TranslateSingle(TranslateModel translateModel)
        {
             TranslateModel = translateModel;
             TranslateModel.IsComplete = false;
          
            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_StartFilesModelInMulti, TranslateModel);
            // The closure reads TranslateModel and its CancellationTokenSource when it runs, not
            // when it is created, so it cancels whichever model and token are current at that
            // moment.
            TranslateModel.CancelCommand = new RelayCommand((obj) =>
            {
                NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_CancelCommand);
                if (!TranslateModel.CancellationTokenSource.IsCancellationRequested)
                {
                    // If the model has already finished, nothing is cancelled.
                    // IsCompleteWhenCancelMulti is set instead, which tells TranslateMutli to run
                    // HandleTransFailed itself.
                    if (!TranslateModel.IsComplete)
                    {
                        TranslateModel.Status = TranslateStatus.取消中;
                        Log.Info(TranslateModel.SourcePath + "-> Start Cancel!");
                        IsCompleteWhenCancelMulti = false;
                        TranslateModel.CancellationTokenSource.Cancel();
                    }
                    else
                    {
                        Log.Info(TranslateModel.SourcePath + "-> Is Complete not need cancel!");
                        IsCompleteWhenCancelMulti = true;
                    }
                }
            });
          
            var trans = PrepareToTranslate(TranslateModel);
            var onstepInfo = new Func<StepInfo<CS_MergeTranslateStep>, Task>(TranslateStepInfo);
            var onsplitInfo = new Func<int, Task>(SplitCountInfo);
            var onsplitFileTranslated = new Func<string, Task>(SplitFileTranslatedInfo);
            // A new source is created for every call, including the language retry, so a cancel
            // requested during an earlier attempt does not carry over.
            TranslateModel.CancellationTokenSource = new CancellationTokenSource();
            var token = TranslateModel.CancellationTokenSource.Token;
            MessageBase.NotifyObject("UpdateTranslateStatus", (true, "Start"));
            var local = LocalClientService.RecordLocalEvent("Translate", TranslateModel.SourcePath);
            TranslateModel.Status = TranslateStatus.翻译中;
            // Environment.TickCount is in milliseconds, so the cost logged below is in seconds.
            // For example, a difference of 12500 ticks is logged as 12.5.
            var timeticks = Environment.TickCount;

            await this.ExecuteRequestTask(ClientManager.MergeTranslateFileAsync(trans, onstepInfo, onsplitInfo,
                onsplitFileTranslated, token)
                , "MergeTranslateFileAsync", ret =>
                {
                    // Only a non-empty returned path counts as success. An empty or null result
                    // leaves the model's status and IsComplete unchanged.
                    if (!string.IsNullOrEmpty(ret))
                    {
                        LogResult($"MergeTranslateFileAsync ->{ret}-> Cost Time :{(((double)(Environment.TickCount - timeticks)) / 1000)}");
                        NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_Successed, TranslateModel.SourcePath);
                        // GetFileType extracts the extension itself, so the full returned path can
                        // be passed in.
                        TranslateModel.CompleteFileType = GetFileType(ret);
                        TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译完成;
                        TranslateModel.IsComplete = true;
                        TranslateModel.TargetPath = ret;
                        TranslateModel.Status = TranslateStatus.翻译完毕;
                        TransComplete(ret, TranslateModel.SourcePath);

                    }
                }, async ex =>
                {
                    // The server reports a detected source language, and there are three outcomes.
                    // If that language is not in CacheService.Current.Flags, the translation
                    // fails. If continuing is allowed and the detected language differs from the
                    // target, the user is asked whether to retry with it. Otherwise the
                    // translation fails, with a specific message when the detected language equals
                    // the target.
                    if (ex is FaultException<SourceLanguageIsWrongException> exception)
                    {
                        var flagName = GetFlagName(exception.Detail.DetectedLanguageType.ToString());
                        Log.Info("exception.Detail.DetectedLanguageType.ToString()->" + exception.Detail.DetectedLanguageType);
                        var f = CacheService.Current.Flags.FirstOrDefault(t => t.LangCode == exception.Detail.DetectedLanguageType.ToString());

                        if (f==null)
                        {
                            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_Failed, TranslateModel.SourcePath);
                            TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译失败;
                            TranslateModel.Status = TranslateStatus.错误;
                            TranslateModel.Message = LocalClientService.IsServerException("DetectNotLanguageInUserLanguages", exception.Detail.DetectedLanguageType.ToString().ToDisplayFlag());
                            LogException("MergeTranslateFileAsync StringError_DetectNotLanguageInUserLanguages"+ex.Message, ex);
                            HandleTransFailed(ex);
                        }
                        else if (TranslateModel.IsCountinueTransWhenDetectSourceWrong && exception.Detail.DetectedLanguageType.ToString() != TranslateModel.TargetLang)
                        {
                            var msg = string.Format(LangHelper.Language.StringMsg_CheckTranslateLangResult, flagName);
                            // Confirm returns before the user answers. The outer TranslateSingle
                            // can therefore finish, and the batch loop can move on, while this
                            // retry is still pending, so the retry takes this call's own model.
                            RequestViewHelper.Confirm(msg, async () =>
                            {
                                LogRequest("TransAgain-> MergeTranslateFileAsync", "语言：" + flagName);
                                // The retry turns off detection and forces the source language to
                                // the detected one. IsDetectSource is set back to true once the
                                // retried translation has been awaited.
                                translateModel.IsDetectSource = false;
                                translateModel.SourceLang = exception.Detail.DetectedLanguageType.ToString();
                                await TranslateSingle(translateModel);
                                translateModel.IsDetectSource = true;
                            }, () =>
                            {
                                HandleTransFailed();
                                Log.Info("MergeTranslateFileAsync User Cancel Opreation When SourceLang is wrong!");
                            });
                        }
                        else
                        {
                            // Detected language equal to the target language: the model gets the
                            // message key for source and target being the same instead of the
                            // generic server message.
                            if (exception.Detail.DetectedLanguageType.ToString() == TranslateModel.TargetLang && TranslateModel.IsCountinueTransWhenDetectSourceWrong)
                            {
                      
                                TranslateModel.Message= LocalClientService.IsServerException(ex.GetType().FullName, "StringView_SourceAndTargetIsNotBeSame");
                            }
                            else
                            {

                                TranslateModel.Message = LocalClientService.IsServerException(ex.GetType().FullName);
                            }
                          
                            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_Failed, TranslateModel.SourcePath);
                            TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译失败;
                            TranslateModel.Status = TranslateStatus.错误;
                            HandleTransFailed(ex);
                        }
                    }
                    else if (ex is OperationCanceledException || ex is TaskCanceledException)
                    {
                        CanceledAction();
                    }
                    else if (ex is TimeoutException)
                    {
                        HandleTransFailed(ex);
                        RequestViewHelper.Info(LangHelper.Language.StringError_TranslateTimeOut);
                    }
                    else
                    {
                        NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_Failed, TranslateModel.SourcePath);
                        TranslateModel.Message = LocalClientService.IsServerException(ex.GetType().FullName);
                        TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译失败;
                        TranslateModel.Status = TranslateStatus.错误;
                        HandleTransFailed(ex);
                    }

                    // Runs after every exception branch, including the confirm branch before the
                    // user has answered, so a later CancelCommand treats the model as finished.
                    TranslateModel.IsComplete = true;
                }, null, false);
        }

        /// <summary>
        /// Marks the current model as cancelled. Later items are marked too only for a batch
        /// cancel, meaning IsCanceling is set, which only the CancelTranslate message does.
        /// Example: with models A, B, C and D and B current at index 1, Skip(2) marks C and D. A
        /// per-item CancelCommand alone leaves the later items to run.
        /// </summary>
        private  void CanceledAction()
        {
            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_Canceled, TranslateModel.SourcePath);
            TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译取消;
            TranslateModel.Status = TranslateStatus.已取消;
            if (RequestTranslateModels != null&& RequestTranslateModels.Count > 1&&this.IsCanceling)
            {
                RequestTranslateModels.Skip((RequestTranslateModels.IndexOf(TranslateModel)) + 1).ToList().ForEach(X =>
                {
                    X.CompleteStatus = TranslateCompleteStatus.翻译取消;
                    X.Status = TranslateStatus.已取消;
                });
            }

            HandleTransFailed();
        }

        /// <summary>
        /// Turns a language code into the display text used in the confirmation message.
        /// </summary>
        private string GetFlagName(string code)
        {
            return code.ToLangString(ToLangType.File);
        }

        /// <summary>
        /// Runs on success. It broadcasts the result, moves to the file menu only when the view is
        /// not in corner mode and this is either a non-batch run or the last batch item, then
        /// clears split state and records the local success event.
        /// </summary>
        private void TransComplete(string targetPath, string sourcePath)
        {
            TranslateModel.IsSplit = false;
            LogResult($"MergeTranslateFileAsync", $"targetPath :{targetPath}");

            // The extension is passed in, and GetFileType's own Path.GetExtension returns it
            // unchanged; for example, ".pdf" stays ".pdf".
            TransFileType fileType = GetFileType(Path.GetExtension(targetPath).ToLower());
            MessageBase.NotifyObject("UpdateTranslateFileType", fileType);
            MessageBase.NotifyObject("UpdateTranslatePercent", fileType.ToString());
            MessageBase.NotifyObject("UpdateTranslateFileName", targetPath);
            MessageBase.Notify("UpdateLeftWordsCount");
            MessageBase.Notify("UpdateFileLibs");
            MessageBase.Notify("ToMenuUI");

            if (!IsCorner)
            {
                if ((IsLastBatch && CacheService.Current.IsBatchTranslate) || !CacheService.Current.IsBatchTranslate)
                {
                    ToMenuFile(fileType);
                }
            }
           
            MessageBase.Notify("PlaySound");
            SplitCount = 0;
            SplitChildPercent = 0;
            CacheService.Current.SplitPages = null;

            LocalClientService.SuccessedLocalEvent(targetPath, sourcePath, "Translate");
        }

        /// <summary>
        /// Shared by failures and cancellations: a null ex is logged and recorded as Canceled, and
        /// a non-null ex as Failed. It also clears split state and resets the current model's
        /// IsSplit.
        /// </summary>
        private void HandleTransFailed(Exception ex = null)
        {
            ToMainMenu();
            CacheService.Current.SplitPages = null;
            SplitCount = 0;
            SplitChildPercent = 0;
            LogResult("MergeTranslateFileAsync", ex != null ? "Failed~!" : "Canceled!!");
            LocalClientService.CancelOrFailedLocalEvent(ex != null ? "Failed" : "Canceled", "Translate", ex);
            
            TranslateModel.IsSplit = false;
        }

        /// <summary>
        /// In batch mode the menu changes only on the last item or during a cancel, so intermediate
        /// items do not disturb the UI. A single run always changes it and also resets the batch
        /// and cancel flags and the lock status.
        /// </summary>
        private void ToMenuFile( TransFileType fileType)
        {
            if (CacheService.Current.IsBatchTranslate)
            {
                if (IsLastBatch || IsCanceling)
                {
                    this.IsHasFile = true;
                    UIModel = new UILogedMenuModel() {FileType = fileType};
                    MessageBase.NotifyObject("UpdateTranslateStatus", (false, "End"));
                }
            }
            else
            {
                this.IsHasFile = true;
                UIModel = new UILogedMenuModel() { FileType = fileType };
                CacheService.Current.IsBatchTranslate = false;
                IsCanceling = false;
                MessageBase.NotifyObject("UpdateTranslateStatus", (false, "End"));
                MessageBase.Notify("UpdateLockStatus");
            }
        }

        /// <summary>
        /// In batch mode the UI changes only on the last item or during a cancel, but the current
        /// model's CompleteStatus is always overwritten with cancelled or failed depending on
        /// IsCanceling. A single run always resets the UI and the flags.
        /// </summary>
        private void ToMainMenu()
        {
            if (CacheService.Current.IsBatchTranslate)
            {
                if (IsLastBatch || IsCanceling)
                {
                    UIModel = new UILogedMenuModel();
                    MessageBase.NotifyObject("UpdateTranslateStatus", (false, "Error"));
                }

                if (IsCanceling)
                {
                    TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译取消;
                }
                else
                {
                    TranslateModel.CompleteStatus = TranslateCompleteStatus.翻译失败;
                }
            }
            else
            {
                UIModel = new UILogedMenuModel();
                if (!IsHasFile)
                {
                    CacheService.Current.UIEdgeType = EdgeType.Menu;
                }

                CacheService.Current.IsBatchTranslate = false;
                IsCanceling = false;
                MessageBase.NotifyObject("UpdateTranslateStatus", (false, "Error"));
                MessageBase.Notify("UpdateLockStatus");
            }
        }

        /// <summary>
        /// Progress callback from the server. A Trans child step carries a nested CS_TranslateStep
        /// whose 0-based index gives the current split part. Any other step resets SplitCount.
        /// Overall percent is rounded via "F0": 47.6 becomes "48" and then 48, and NaN becomes 0.
        /// </summary>
        private  Task TranslateStepInfo(StepInfo<CS_MergeTranslateStep> step)
        {
            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_CS_MergeTranslateStep, step);
            Log.Info("ClientManager_Progress->" + step);
            if (step.Child != null && step.Child.Name == CS_MergeTranslateStep.Trans)
            {
                var child = step.Child.Child.To<CS_TranslateStep>();

                CurrentSplitIndex = TranslateModel.CurrentSplitIndex = child.Index+1;

                if (SplitCount > 1)
                {
                    SplitChildPercent = step.Child.Child.Percent;
                    TranslateModel.Percent = step.Child.Child.Percent;
                }
            }
            else if (step.Child?.Name != CS_MergeTranslateStep.Trans)
            {
                // Reached whenever the step has no child or its child is not Trans. In both cases
                // this condition holds, so SplitCount is reset to 0.
                SplitCount = 0;
            }

            var percent = double.IsNaN(step.Percent) ? "0" : step.Percent.ToString("F0");
             Percent = Math.Round(double.Parse(percent));
            Log.Info("ClientManager_Progress!->" + Percent);
            TranslateModel.Percent = Percent;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Callback carrying the number of parts the server split the file into. Any count above 1
        /// marks the model as split and shows the split notice through the application dispatcher.
        /// </summary>
        private  Task SplitCountInfo(int count)
        {
            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_SplitCount, count);
            TranslateModel.TotalSplitCount = SplitCount = count;

            if (count > 1)
            {
                TranslateModel.IsSplit = true;
                Application.Current.Dispatcher.Invoke(() => { ShowAutoSplitMessage(); });
            }

            return Task.CompletedTask;
            
        }

        /// <summary>
        /// Callback run after each split part finishes. CurrentSplitIndex is advanced but never
        /// past TotalSplitCount. For example, with 3 parts it goes 1, 2, 3 and then stays at 3.
        /// </summary>
        private Task SplitFileTranslatedInfo(string splitFileName)
        {
        
            NotifyFileTranslate(NotifyFileTranslateType.FilesTranslate_SplitFileTranslated, splitFileName);
            if (TranslateModel.TotalSplitCount > 1&&TranslateModel.TotalSplitCount!=TranslateModel.CurrentSplitIndex)
            {
                TranslateModel.CurrentSplitIndex++;
            }
            if (SplitCount > 1)
            {
                MessageBase.NotifyObject("ShowSplitTranslated",splitFileName);
            }

            return Task.CompletedTask;
        }


        /// <summary>
        /// Accepts a full path or a bare extension, because Path.GetExtension is applied first, and
        /// compares case-insensitively. Extensions that are not listed but contain "htm", such as
        /// ".html", map to Html. Anything else, including a path with no extension, maps to
        /// Universal.
        /// </summary>
        public TransFileType GetFileType(string fileType)
        {
            TransFileType ftype = TransFileType.Universal;
            fileType = Path.GetExtension(fileType);

            switch (fileType.ToLower())
            {
                case ".pdf":
                    ftype = TransFileType.Pdf;
                    break;
                case ".txt":
                    ftype = TransFileType.Txt;
                    break;
                case ".bmp":
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".jfif":
                case ".jp2":
                case ".png":
                case ".tif":
                case ".tiff":
                    ftype = TransFileType.Image;
                    break;
                case ".docx":
                case ".doc":
                    ftype = TransFileType.Word;
                    break;
                case ".pptx":
                case ".ppt":
                    ftype = TransFileType.PPT;
                    break;
                case ".xls":
                case ".xlsx":
                    ftype = TransFileType.Excel;
                    break;
                case ".odt":
                    ftype = TransFileType.ODT;
                    break;
                default:
                    if (fileType.ToLower().Contains("htm"))
                    {
                        ftype = TransFileType.Html;
                    }
                    else
                    {
                        ftype = TransFileType.Universal;
                    }
                    break;

            }


            return ftype;
        }

        /// <summary>
        /// Tries to parse the name directly as the server enum. If that throws, it removes every
        /// "Mode" from the name and maps the client enum; for example, "preciseMode" becomes
        /// "precise". Values with no mapping become the enum default.
        /// </summary>
        private Core.Model.TranslateMode GetTranslateModeFromString(string modeName)
        {
            Core.Model.TranslateMode GetTranslateMode(string LocalModeName)
            {
                return  LocalModeName.Replace("Mode","").ToEnum<Client.Service.StaticService.TranslateMode>() switch
                {
                    Client.Service.StaticService.TranslateMode.faster => Core.Model.TranslateMode.faster,
                    Client.Service.StaticService.TranslateMode.precise => Core.Model.TranslateMode.precise,
                    Client.Service.StaticService.TranslateMode.orinigalLayout => Core.Model.TranslateMode.orinigalLayout,


                    _ => default
                };
            }

            try { return modeName.ToEnum<Core.Model.TranslateMode>(); }
            catch
            {
                return GetTranslateMode(modeName);
            }
        }

        /// <summary>
        /// Maps the client secret-level name to the server member of the same name, with the enum
        /// default for anything unmapped. PrepareToTranslate uses it only for encrypted offline
        /// runs.
        /// </summary>
        private Core.Model.SecretLevel GetSecretLevelForServer(string secrectlocal)
        {
            return secrectlocal.ToEnum<Controls.Base.SecretLevel>() switch
            {
                Controls.Base.SecretLevel.SecretLevel_GongKai => Core.Model.SecretLevel.SecretLevel_GongKai,
                Controls.Base.SecretLevel.SecretLevel_NeiBu => Core.Model.SecretLevel.SecretLevel_NeiBu,


                Controls.Base.SecretLevel.SecretLevel_MiMi => Core.Model.SecretLevel.SecretLevel_MiMi,


                Controls.Base.SecretLevel.SecretLevel_JueMi => Core.Model.SecretLevel.SecretLevel_JueMi,

                _ => default
            };
        }



        /// <summary>
        /// Target folder precedence: an encrypted offline run always writes next to the source
        /// file. Otherwise a non-null model.TranslateDir wins. Otherwise the IsSourceFileLocation
        /// setting picks the source folder or the TranslatePath setting. bool.Parse throws on any
        /// non-empty setting that is not true or false text.
        /// </summary>
        private TranslateParam  PrepareToTranslate(TranslateModel model)
        {
            var isEncrpt = CacheService.Current.IsOffVersion && CacheService.Current.OffType == OffType.EncrptFile;
            string targetDir = string.Empty;
            bool isSaveWithSourseLocation = false;
            var sourceFileLocationSetting = LocalClientService.GetDicStrsTableData("IsSourceFileLocation");
            if (!string.IsNullOrEmpty(sourceFileLocationSetting))
            {
                isSaveWithSourseLocation = bool.Parse(sourceFileLocationSetting);
            }
            Log.Info("IsSourceFileLocation->" + isSaveWithSourseLocation);
            if (isSaveWithSourseLocation)
            {
                targetDir = Path.GetDirectoryName(model.SourcePath);
            }
            else
            {
                targetDir = LocalClientService.GetDicStrsTableData("TranslatePath");
            }
            var tgtDir = model.TranslateDir ?? targetDir;
            if (isEncrpt) tgtDir = Path.GetDirectoryName(model.SourcePath);
            // A new message id is created on every call, so a retry sends a different id. RunMode
            // prefers AdminMode over DebugMode over ReleaseMode. SecretLevel is mapped only for
            // encrypted offline runs, and every other run sends SecretLevel_GongKai.
            var ret = (messageId: Guid.NewGuid(),
                isDetectSrcLanguage: model.IsDetectSource,
                srcFullPath: model.SourcePath,
                tgtDir: tgtDir,
                tgtFileTypeForPdfOrImage: model.OutputType.ToString().ToEnum<TgtFileTypeForPdfOrImage>(),
                srcLanguageType: model.SourceLang.ToEnum<LanguageType>(),
                tgtLanguageType: model.TargetLang.ToEnum<LanguageType>(),
                OffLineMode: CacheService.Current.IsDebug,
                translateMode: GetTranslateModeFromString(model.TranslateMode),
                splitPages: model.SplitPages,
                RunMode: CacheService.Current.IsAdminDebug ? RunMode.AdminMode : CacheService.Current.IsDebug ? RunMode.DebugMode : RunMode.ReleaseMode,
                BilingualType: model.DoubleLangType.ToEnum<EBilingualType>(),
                SecretLevel: CacheService.Current.IsOffVersion && CacheService.Current.OffType == OffType.EncrptFile ? GetSecretLevelForServer(model.SecretLevel) : Core.Model.SecretLevel.SecretLevel_GongKai,
                CacheService.Current.IsEnabledTerm);
            Log.Info($"MergeTranslateFileAsync->{ret}");
            return new TranslateParam()
            {
                MessageId = ret.messageId,
                IsDetectSrcLanguage = ret.isDetectSrcLanguage,
                SrcFullPath = ret.srcFullPath,
                TgtDir = ret.tgtDir,
                TgtFileTypeForPdfOrImage =
                    ret.tgtFileTypeForPdfOrImage,
                SrcLanguageType = ret.srcLanguageType,
                TgtLanguageType = ret.tgtLanguageType,
                BilingualType = ret.BilingualType,
                TranslateMode = ret.translateMode,
                RunMode = ret.RunMode,
                SplitPages = ret.splitPages,
                SecretLevel = ret.SecretLevel,
                PreviousPages = null,
                EngineType =  null,
                IsEnabledTerm = ret.IsEnabledTerm,
            };
        }
        /// <summary>
        /// 是否是脱底角视图翻译
        /// </summary>
        private bool IsCorner { get; set; }

        /// <summary>
        /// Each member's name becomes the MessageBase key in NotifyFileTranslate.
        /// </summary>
        public enum NotifyFileTranslateType
        {
            FilesTranslate_StartFiles,
            FilesTranslate_StartFilesModelInMulti,
            FilesTranslate_CS_MergeTranslateStep,
            FilesTranslate_SplitCount,
            FilesTranslate_SplitFileTranslated,
            FilesTranslate_CancelCommand,
            FilesTranslate_Successed,
            FilesTranslate_Failed,
            FilesTranslate_Canceled,
            FilesTranslate_SingleComplete,
            FilesTranslate_AllComplete
        }

        /// <summary>
        /// Publishes only for the Normal source type. For any other FromTranslateType the call does
        /// nothing, so no FilesTranslate messages are sent.
        /// </summary>
        private void NotifyFileTranslate(NotifyFileTranslateType NotifyFileTranslateType, dynamic pars = null)
        {
            if (this.FromTranslateType==FromTranslateType.Normal)
            {
                MessageBase.NotifyObject(NotifyFileTranslateType.ToString(), pars);
            }
        }


        /// <summary>
        /// Set by TranslateMutli before the final item and cleared only by ClearUI.
        /// </summary>
        private bool IsLastBatch { get; set; }
        /// <summary>
        /// Set by CancelCommand: true when cancel was requested for a model that had already
        /// finished.
        /// </summary>
        private bool  IsCompleteWhenCancelMulti { get; set; }
        public override void InitAggs()
        {
            base.InitAggs();
            // For the MF source, each item re-raises change notifications for its language and
            // bilingual properties, so bindings read them again.
            this.MessageReceive("UpdateLangMenusMF", (Arg) =>
            {
                if (this.FromTranslateType==FromTranslateType.MF)
                {
                    this.RequestTranslateModels.ToList().ForEach(X =>
                    {
                        X.RaisePropertyChanged("DoubleLangType");
                        X.RaisePropertyChanged("SourceLang");
                        X.RaisePropertyChanged("TargetLang");
                    });
                }
            });
            this.MessageReceive("UpdateCornerStatus", (Arg) =>
            {
                this.CornerType= ((string)Arg.ToString()).ToEnum<CornerType>();
            });
            // Treated as a failure, because the exception is non-null. The UI and split state are
            // reset, but no token is cancelled here.
            this.MessageReceive("RestartToStopTranslate",
                (Arg) => { HandleTransFailed(new Exception("RestartToStopTranslate")); });
            this.MessageReceive("CancelTranslate", (arg) =>
            {
               
                Log.Info("CancelTranslate->cancelTokenSource.Cancel");
                // IsCanceling is set before the command runs so that CanceledAction sees it and
                // marks the rest of the batch, and TranslateMutli stops before the next item.
                IsCanceling = true;
                if (!TranslateModel.IsComplete)
                    TranslateModel.Status = TranslateStatus.取消中;
                TranslateModel.CancelCommand.Execute(TranslateModel);
            });
            this.MessageReceive("NetDisConnected", arg =>
            {
                Log.Info("NetDisConnected->Translating！！");
            });
        }
    }
}
