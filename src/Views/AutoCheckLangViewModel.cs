/*
 * Holds the source and target language choice for a translation view, restores it from local
 * key-value storage through LocalClientService, and writes it back. When auto-detect mode is on,
 * it asks the server to detect the language of TransText. Set IsDisplayWithFlag first, then call
 * Init: GetLangCodeSet picks the storage keys and the saved mode, and SetLangs builds Langs and
 * restores both languages. Most side effects live in the property setters: AutoCheckType,
 * TargetLang and, in TextCode mode, SourceLang persist themselves, while SourceLang and
 * AutoCheckModel refresh the two display strings through SetDisplayName. Later changes come from
 * two commands and two messenger subscriptions, including swaps and drag-to-translate requests.
 */
using Client.Common;
using Client.Common.Base;
using Client.Common.ViewModel;
using Client.Controls.Base;
using Client.Modules.LoginV2.ViewModels;
using Client.Service.StaticService;
using Client.Service.WcfService;
using Core.ClientService.Client;
using Core.Model;
using Lib.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static Client.Service.WcfService.UserConfigurationExtession;

namespace Client.Modules.LoginV2.Views
{
    public class AutoCheckLangViewModel : ViewModelBase
    {
        private ObservableCollection<FlagModel> _Langs;
        public ObservableCollection<FlagModel> Langs
        {
            get
            {
                return _Langs;
            }
            set
            {
                _Langs = value;
                RaisePropertyChanged(nameof(Langs));
            }
        }
        private bool _IsDisplayWithFlag = false;
        public bool IsDisplayWithFlag
        {
            get
            {
                return _IsDisplayWithFlag;
            }
            set
            {
                _IsDisplayWithFlag = value;
                RaisePropertyChanged(nameof(IsDisplayWithFlag));
            }
        }

        /// <summary>
        /// Storage keys for the mode and the two language codes. GetLangCodeSet replaces all three
        /// with drag-specific keys when IsDisplayWithFlag is true, so the flag must be set before
        /// Init for the two views to keep separate settings.
        /// </summary>
        private string AutoCheckTypeString = "TextTranslateAutoCheckSourceLangType";
        private string SourceTextLangCodeString = "SourceTextLangCode";
        private string TargetTextLangCodeString = "TargetTextLangCode";
        private FlagModel _TargetLang;
        public FlagModel TargetLang
        {
            get
            {
                return _TargetLang;
            }
            set
            {
                // Only a non-null language is persisted. Clearing the target, as a drag with an
                // unknown code does, leaves the last stored code in place.
                _TargetLang = value;
                //不用发送请求
                if (value != null)
                    LocalClientService.SetDicStrsTableData(TargetTextLangCodeString, value.LangCode);
                RaisePropertyChanged(nameof(TargetLang));
            }
        }
        private string _DisplayName;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            set
            {
                _DisplayName = value;
                RaisePropertyChanged(nameof(DisplayName));
            }
        }
        private string _DisplayNameCheck;
        public string DisplayNameCheck
        {
            get
            {
                return _DisplayNameCheck;
            }
            set
            {
                _DisplayNameCheck = value;
                RaisePropertyChanged(nameof(DisplayNameCheck));
            }
        }
        private string _TransText;
        public string TransText
        {
            get
            {
                return _TransText;
            }
            set
            {
                _TransText = value;
                RaisePropertyChanged(nameof(TransText));
            }
        }
        private FlagModel _SourceLang;
        public FlagModel SourceLang
        {
            get
            {
                return _SourceLang;
            }
            set
            {
                _SourceLang = value;
                // A null language, or one with no code such as a fresh AutoCheckModel, is stored
                // but neither persisted nor shown. Persisting happens only in TextCode mode, so an
                // auto-detected language does not overwrite the saved source code through this
                // setter.
                if (value != null && !string.IsNullOrEmpty(value.LangCode))
                {
                    if (AutoCheckType == AutoCheckType.TextCode && value != null)
                        LocalClientService.SetDicStrsTableData(SourceTextLangCodeString, value.LangCode);
                    SetDisplayName(value);
                }
                RaisePropertyChanged(nameof(SourceLang));
            }
        }
        private AutoCheckType _AutoCheckType;
        public AutoCheckType AutoCheckType
        {
            get
            {
                return _AutoCheckType;
            }
            set
            {
                _AutoCheckType = value;
                // Every mode is persisted, so a chosen source language (TextCode) is restored at the
                // next start; the following SourceLang assignment persists the chosen code.
                LocalClientService.SetDicStrsTableData(AutoCheckTypeString, value.ToString());
                RaisePropertyChanged(nameof(AutoCheckType));
            }
        }
        private FlagModel _AutoCheckModel;
        public FlagModel AutoCheckModel
        {
            get
            {
                return _AutoCheckModel;
            }
            set
            {
                _AutoCheckModel = value;
                // Unlike SourceLang, this setter refreshes the labels even for a null or code-less
                // model. That is how assigning a new empty model resets the label to the plain
                // auto-detect text.
                SetDisplayName(value);
                //不用发送请求
                RaisePropertyChanged(nameof(AutoCheckModel));
            }
        }

        /// <summary>
        /// Builds both labels from the current mode, so AutoCheckType must already hold the new
        /// mode when this runs. Example: in AutoCheck mode with code zh, DisplayName becomes the
        /// auto-detect label followed by the zh flag name in parentheses, and DisplayNameCheck
        /// copies it. In TextCode mode DisplayName is the zh flag name and DisplayNameCheck is the
        /// plain label. In any other mode DisplayName keeps its previous value.
        /// </summary>
        private void SetDisplayName(FlagModel value)
        {
            if (AutoCheckType == AutoCheckType.AutoCheck)
            {
                if (value != null && !string.IsNullOrEmpty(value.LangCode))
                    DisplayName = $"{LangHelper.Language.StringView_AutoDetective}({GetFlagNameWithLangCode(value.LangCode ?? "")})";
                else
                    DisplayName = LangHelper.Language.StringView_AutoDetective ?? "";

                // In AutoCheck mode the shown language is also marked as the checked source.
                if (value != null)
                    value.IsSourceChecked = true;
                DisplayNameCheck = DisplayName;
            }
            else
            {
                if (value != null && !string.IsNullOrEmpty(value.LangCode) && AutoCheckType == AutoCheckType.TextCode)
                {
                    DisplayName = GetFlagNameWithLangCode(value.LangCode);
                }
                DisplayNameCheck = LangHelper.Language.StringView_AutoDetective ?? "";
            }
        }

        /// <summary>
        /// 设置选中的LangControl
        /// </summary>
        public ICommand SetDisplayCommand { get; set; }
        /// <summary>
        /// 跟换语言
        /// </summary>
        public ICommand ExChangedLangCommand { get; set; }

        public AutoCheckLangViewModel()
        {
            // The swap does not change AutoCheckType. In AutoCheck mode the new source still
            // passes through SetDisplayName and is shown inside the auto-detect label.
            ExChangedLangCommand = new RelayCommand(() =>
            {
                // Swaps both sides; with a null flag ExChange sets the source from the old target
                // and the target from the old source. A drag can leave TargetLang null, so the
                // can-execute checks it too.
                ExChange(SourceLang.LangCode, TargetLang.LangCode, null);
            }, () =>
            {
                return SourceLang != null && !string.IsNullOrEmpty(SourceLang.LangCode) && TargetLang != null;
            });
            this.SetDisplayCommand = new RelayCommand(async (obj) =>
            {
                // A parameter that is not a FlagModel means the auto-detect entry was chosen. The
                // mode is set before each language assignment because both setters read it:
                // AutoCheckModel needs AutoCheck to build the auto-detect label, and SourceLang
                // needs TextCode to persist the chosen code.
                if (!(obj is FlagModel))
                {
                    AutoCheckType = AutoCheckType.AutoCheck;

                    AutoCheckModel = new FlagModel()
                    {
                        IsSourceChecked = true
                    };

                    //就开始检测
                    await GetAutoCheckLangFromServer();
                }
                else
                {
                    AutoCheckType = AutoCheckType.TextCode;
                    SourceLang = obj as FlagModel;
                }
            });
            //刷新
            MessageReceiver.MessageReceive(this, "UpdateUILangFromTest", (arg) =>
            {
                // Re-raises LangCode on every flag so bindings on it re-read the value, then
                // rebuilds the labels from whichever model is active in the current mode.
                if (Langs != null && Langs.Any())
                {
                    Langs.ToList().ForEach((X) =>
                    {
                        X.RaisePropertyChanged(nameof(FlagModel.LangCode));
                    });
                    SetDisplayName(AutoCheckType == AutoCheckType.AutoCheck ? AutoCheckModel : SourceLang);
                }
            });
            MessageReceiver.MessageReceive(this, "DragGetWordsToTranslate", async (arg) =>
            {
                // Only the instance without flag display reacts to drag requests, and it loads
                // Langs here if Init has not yet filled it. The mode is forced to TextCode before
                // SourceLang so the dragged source is persisted. Codes from the dynamic argument
                // are matched exactly; an unknown code yields null, which both setters store
                // without persisting.
                if (IsDisplayWithFlag == false)
                {
                    #region 初始化语言数据
                    if (Langs == null)
                    {
                        var langs = await GetUserFlagsWithAll();
                        Langs = new ObservableCollection<FlagModel>(langs);
                    }
                    #endregion
                    CacheService.Current.IsDragToTranslating = true;
                    dynamic sourceCode = arg.SourceCode;
                    dynamic targetCode = arg.TargetCode;
                    //此处要导向（自动检测来源，机灵的翻译源文字，针对另一种，要进入文字翻译） 
                    AutoCheckType = AutoCheckType.TextCode;
                    SourceLang = Langs.FirstOrDefault(X => X.LangCode == sourceCode);
                    TargetLang = Langs.FirstOrDefault(X => X.LangCode == targetCode);
                    MessageBase.NotifyObject("SetDragLangEnd", arg);
                }
            });
        }
        /// <summary>
        /// 交换来源和目标语言
        /// </summary>
        public void ExChange(string source, string target, bool? isfromsourcechanged)
        {
            // With null, source and target are the current codes and the two sides swap. Example:
            // source en and target zh give SourceLang zh and TargetLang en. False sets only the
            // source, to the language whose code is target. True sets only the target, to the
            // language whose code is source, or else to the first language other than the current
            // SourceLang, and leaves it unchanged if there is none. In the null and false cases
            // the codes must exist in Langs, because First needs a match.
            if (isfromsourcechanged == null)
            {
                SourceLang = Langs.First(X => X.LangCode == target);
                SourceLang.IsSourceChecked = true;
                TargetLang = Langs.First(X => X.LangCode == source);
            }
            else if (isfromsourcechanged == false)
            {
                SourceLang = Langs.First(X => X.LangCode == target);
                SourceLang.IsSourceChecked = true;
            }
            else
            {
                if (Langs.Any(X => X.LangCode == source))
                {
                    TargetLang = Langs.First(X => X.LangCode == source);
                }
                else
                {
                    if (Langs.Any(X => X.LangCode != SourceLang.LangCode))
                    {
                        TargetLang = Langs.First(X => X.LangCode != SourceLang.LangCode);
                    }
                }
            }
        }

        public async void Init()
        {

            GetLangCodeSet();

            // The fresh AutoCheckModel is created before SetLangs because its AutoCheck branch
            // marks this model checked and assigns it as the source.
            AutoCheckModel = new FlagModel();
            //是否加载All
            await SetLangs();
        }
        /// <summary>
        /// 获取不同类别的语言代码的四个类别值
        /// </summary>
        private void GetLangCodeSet()
        {
            if (IsDisplayWithFlag)
            {
                AutoCheckTypeString = "DragTranslateAutoCheckSourceLangType";
                SourceTextLangCodeString = "SourceDragLangCode";
                TargetTextLangCodeString = "TargetDragLangCode";
            }
            // The AutoCheckType setter writes the value straight back, so an empty key becomes
            // AutoCheck and is stored. A stored value must be an AutoCheckType member name,
            // because Enum.Parse throws otherwise.
            var strs = LocalClientService.GetDicStrsTableData(AutoCheckTypeString);
            if (string.IsNullOrEmpty(strs))
                AutoCheckType = AutoCheckType.AutoCheck;
            else
                AutoCheckType = (AutoCheckType)Enum.Parse(typeof(AutoCheckType), strs);

            // Records the restored mode, which SetLangs later uses to reassign AutoCheckType and
            // choose the source.
            IsInitAutoCheck = AutoCheckType == AutoCheckType.AutoCheck;
        }
        /// <summary>
        /// 是否使用第一次自动检测
        /// </summary>
        bool IsInitAutoCheck { get; set; } = false;
        /// <summary>
        /// //从本地缓存初始化：
        /// </summary>
        /// <returns></returns>
        private async Task SetLangs()
        {
            // GetUserFlagsWithAll creates new FlagModel objects, so any earlier entries, such as
            // those the drag handler loaded, are replaced rather than reused.
            var langs = await GetUserFlagsWithAll();
            Langs = new ObservableCollection<FlagModel>(langs);

            FlagModel sourceLang = null;
            // An empty or unknown stored source falls back to the first language, and that choice
            // is written back. Example with Langs en, zh, ja and stored source and target both ja:
            // the source resolves to ja; the target is known but equals the source, so the last
            // branch picks en and stores it.
            if (Langs != null && Langs.Any() && Langs.Count >= 2)
            {

                string sourcetextlangcode = LocalClientService.GetDicStrsTableData(SourceTextLangCodeString);
                string targettextlangcode = LocalClientService.GetDicStrsTableData(TargetTextLangCodeString);
                if (string.IsNullOrEmpty(sourcetextlangcode))//数据为空，默认发送第一个
                {

                    sourceLang = Langs.First();
                    LocalClientService.SetDicStrsTableData(SourceTextLangCodeString, sourceLang.LangCode);
                }
                else if (Langs.Any(x => x.LangCode == sourcetextlangcode))//数据不为空，本地存储的值就是需要的值
                {
                    sourceLang = Langs.First(x => x.LangCode == sourcetextlangcode);
                }
                else//数据不为空，本地存储的不是需要的值
                {
                    sourceLang = Langs.First();
                    LocalClientService.SetDicStrsTableData(SourceTextLangCodeString, sourceLang.LangCode);
                }

                // 目标语言值检查：为空，不相同的目标语言值为此时需要存储的值，相同的目标语言为第一个不同的语言值为目标值
                if (string.IsNullOrEmpty(targettextlangcode)
                    && targettextlangcode != sourcetextlangcode)
                {
                    TargetLang = Langs.Where(x => x.LangCode != sourceLang.LangCode).First();
                    LocalClientService.SetDicStrsTableData(TargetTextLangCodeString, TargetLang.LangCode);
                }
                else if (Langs.Any(x => x.LangCode == targettextlangcode)
                    && targettextlangcode != sourceLang.LangCode)
                {
                    TargetLang = Langs.First(x => x.LangCode == targettextlangcode);
                }
                else
                {
                    // Reached when the stored target is unknown or equals the chosen source; the
                    // first different language is chosen and persisted.
                    TargetLang = Langs.Where(x => x.LangCode != sourceLang.LangCode).First();
                    LocalClientService.SetDicStrsTableData(TargetTextLangCodeString, TargetLang.LangCode);
                }
            }
            // When Langs has fewer than two entries sourceLang stays null, so this branch needs
            // at least two languages.
            if (!IsInitAutoCheck) //如果不是顶级
            {
                // In TextCode mode the restored language becomes the source and the setter
                // persists it again. In AutoCheck mode the empty AutoCheckModel stands in as the
                // source until detection fills in its code.
                AutoCheckType = AutoCheckType.TextCode;
                SourceLang = sourceLang;
                SourceLang.IsSourceChecked = true;
            }
            else
            {
                AutoCheckType = AutoCheckType.AutoCheck;
                AutoCheckModel.IsSourceChecked = true;
                SourceLang = AutoCheckModel;
            }
            // If an earlier detection call found text while the mode was TextCode, detection is
            // retried now that the restored mode is set. It only contacts the server when that
            // mode is AutoCheck.
            if (IsTextChangedFromInit)//如果数据触发在本体赋值之前
            {
                await GetAutoCheckLangFromServer();
                IsTextChangedFromInit = false;
            }
        }

        /// <summary>
        /// Copies only the code and the flag image path from CacheService.Current.AllFlags into new
        /// models. Nothing is awaited, so the task completes synchronously.
        /// </summary>
        public async Task<List<FlagModel>> GetUserFlagsWithAll()
        {
            return CacheService.Current.AllFlags.Select((X) => new FlagModel()
            {
                LangCode = X.LangCode,
                ImageUrl = X.LangCode.ToImagePath(ImagePathType.Flag),
            }).ToList();
        }

        /// <summary>
        /// Localized flag name for a code, used to build DisplayName.
        /// </summary>
        private string GetFlagNameWithLangCode(string code)
        {
            return code.ToLangString(ToLangType.FlagString);
        }

        /// <summary>
        /// 文本框是否在组件加载前就已经存在数据
        /// </summary>
        bool IsTextChangedFromInit { get; set; } = false;
        /// <summary>
        /// 从接口获取语言文字语种
        /// </summary>
        /// <returns></returns>
        public async Task GetAutoCheckLangFromServer()
        {
            //如果是文本码翻译就不检测
            if (AutoCheckType == AutoCheckType.TextCode && !string.IsNullOrEmpty(TransText))
            {
                // Text is present but a fixed source language is selected, so no request is sent.
                // The flag makes SetLangs retry detection after it restores the mode.
                IsTextChangedFromInit = true;
                return;//不执行
            }
            //如果是自动检测就检测
            if (!string.IsNullOrEmpty(TransText) && AutoCheckType == AutoCheckType.AutoCheck)
            {
                // Empty text, or any mode other than AutoCheck, sends nothing. The server result
                // is then compared with each LangCode case-insensitively through ToLower.
                var sourcelangfromserver = await this.ExecuteRequestAsync(ClientManager.Proxy.GetTranslateTextsLangAsync(TransText), "GetTranslateTextsLangAsync");
                Log.Info($"Auto Check-> GetTranslateTextsLangAsync：{sourcelangfromserver.ToString()}");
                //从语言模型中去匹配
                if (Langs.Any(X => X.LangCode.ToLower() == sourcelangfromserver.ToString().ToLower()))
                {
                    Log.Info($"Auto Check-> ok ：{sourcelangfromserver.ToString()}->{TransText}");
                    var model = Langs.FirstOrDefault(X => X.LangCode.ToLower() == sourcelangfromserver.ToString().ToLower());
                    if (model != null)
                    {
                        // The AutoCheckModel object is updated in place and then reassigned, so
                        // the SourceLang setter rebuilds the label. Because the mode is AutoCheck,
                        // the detected code is not persisted as the source.
                        AutoCheckModel.LangCode = model.LangCode;
                        AutoCheckModel.ImageUrl = model.LangCode.ToImagePath(ImagePathType.Flag);
                        SourceLang = AutoCheckModel;
                        // When the detected source equals the target, the target moves to the
                        // first other language. Example: Langs en, zh, ja with target zh and
                        // detected zh give newTargetCode en, and ExChange with true sets
                        // TargetLang to en. This needs at least two languages.
                        if (SourceLang.LangCode == TargetLang.LangCode)
                        {
                            var newTargetCode = Langs.First(x => x.LangCode != SourceLang.LangCode).LangCode;
                            ExChange(newTargetCode, SourceLang.LangCode, true);
                        }
                    }
                    else
                    {
                        Log.Info($"Auto Check-> failed ：{sourcelangfromserver.ToString()}-> NO LANGUAGE in current users' LANGUAGES");
                    }

                }
                else
                {
                    Console.WriteLine($"Detect error Translate!");
                    Log.Info($"Auto Check-> failed ：{sourcelangfromserver.ToString()}->{TransText}");
                    // On a failed match, a new empty model resets the label to the plain
                    // auto-detect text. Clearing the source also makes the swap command's
                    // can-execute return false. Only the instance without flag display sends the
                    // no-detect notice.
                    AutoCheckModel = new FlagModel();
                    AutoCheckModel.IsSourceChecked = true;
                    SourceLang = null;
                    if (AutoCheckType == AutoCheckType.AutoCheck)//显示无法自动检测
                    {
                        if (IsDisplayWithFlag == false)
                            MessageBase.Notify("ShowNoDetect", "");
                    }
                }
            }
        }
    }
}
