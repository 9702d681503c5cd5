/*
 * A WPF user control for choosing the source and target language of a translation, either by the
 * user's pick or by asking the server which language TransText is in. SourceLang and TargetLang
 * are dependency properties whose change callbacks keep the two sides different by swapping. They
 * also store the chosen codes and the detection mode in local storage and post
 * "StartDragTranslateText", while two private flags keep a swap from posting a second time.
 * AutoCheckType decides whether a new source goes through SetAutoCheckLang or SetTextCheckLang,
 * and both of these also build DisplayName. Init picks the storage keys, restores the mode, fills
 * Langs from the cache and restores the last pair, while messages from elsewhere refresh the
 * labels or apply a dragged language pair.
 */
using Client.Common;
using Client.Common.Base;
using Client.Common.ViewModel;
using Client.Controls.Base;
using Client.Modules.LoginV2.ViewModels;
using Client.Service.StaticService;
using Client.Service.WcfService;
using Core.ClientService.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Client.Modules.LoginV2.Views
{
    /// <summary>
    /// AutoCheckLangView.xaml 的交互逻辑
    /// </summary>
    public partial class AutoCheckLangView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// At construction IsDisplayWithFlag still has its default false, so Init first runs with
        /// the text-translation storage keys; a binding that later changes the property runs Init
        /// again through its change callback.
        /// </summary>
        public AutoCheckLangView()
        {
            InitializeComponent();

            #region COMMANDS
            // IsTGChecked is cleared only after SetDisplay finishes, which in auto-detect mode
            // means after the server reply; any obj that is not a FlagModel, such as the string
            // "AutoCheck", selects auto-detect.
            SetDisplayCommand = new RelayCommand(async (obj) =>
            {
                await SetDisplay(obj);
                IsTGChecked = false;
            });
            // The codes are read before any assignment, because setting SourceLang to the old
            // target already swaps TargetLang to the old source. The second assignment then
            // normally changes nothing. Single throws if a code is absent or appears twice in
            // Langs. The command is disabled while SourceLang or TargetLang is null, which includes
            // after a failed auto-detection or a drag with a code outside Langs.
            LangExChangeCommand = new RelayCommand(() =>
            {
                var scode = SourceLang.LangCode;
                var tcode = TargetLang.LangCode;
                AutoCheckType = AutoCheckType.TextCode;
                SourceLang = Langs.Single(X => X.LangCode == tcode);
                TargetLang = Langs.Single(X => X.LangCode == scode);

            }, () => (SourceLang != null && TargetLang != null));

            // Messages are received through the private ViewModelBase field, which its field
            // initializer has already created before this constructor body runs.
            ViewModelBase.MessageReceive("UpdateLangMenusMF"
                             , (arg) =>
                             {
                                 UpdateUILang();
                             });
            ViewModelBase.MessageReceive("DragGetWordsToTranslate"
                , arg =>
                {
                    // Only the instance with IsDisplayWithFlag false applies the dragged pair; the
                    // flag-display instance ignores this message.
                    if (!IsDisplayWithFlag)
                    {
                        // Setting the cache flag first makes the SourceLang callback force
                        // TextCode mode on this and every later source change while the flag stays
                        // set.
                        CacheService.Current.IsDragToTranslating = true;
                        var sourceCode = arg.SourceCode;
                        var targetCode = arg.TargetCode;
                        AutoCheckType = AutoCheckType.TextCode;
                        // FirstOrDefault leaves a side null when its code is not in Langs.
                        // Example: with Source en and Target zh, a drag of zh to en sets
                        // SourceLang zh, whose callback swaps Target to en, so the next line
                        // changes nothing.
                        SourceLang = Langs.FirstOrDefault(X => X.LangCode == sourceCode);
                        TargetLang = Langs.FirstOrDefault(X => X.LangCode == targetCode);
                        // Posted only after both sides are assigned, carrying the message argument
                        // unchanged.
                        MessageBase.NotifyObject("SetDragLangEnd", arg);
                    }
                });
            #endregion

            #region IS UIDESIGN
            // Runs after the commands exist, because Init executes SetDisplayCommand.
            // In the designer, DataContext and Init are skipped, because Init reads local storage
            // and the cache.
            if (!IsInDesignMode(this))
            {
                #region INIT DATACONTEXT
                // The control is its own DataContext, so its XAML binds directly to these
                // properties.
                DataContext = this;
                Loaded += AutoCheckLangView_Loaded;
                Init();
                #endregion
            }
            #endregion
        }

        #region INOTIFYPROPERTYCHANGED
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling member's name when none is passed; the setters in
        /// this class pass their names explicitly.
        /// </summary>
        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #region DEPENDENCYPROPERTY
        /// <summary>
        /// Every new non-null text starts a server detection, but only in AutoCheck mode; the async
        /// callback is an async void delegate, so the detection finishes after SetValue has
        /// returned.
        /// </summary>
        public static readonly DependencyProperty TransTextProperty = DependencyProperty.Register("TransText", typeof(string), typeof(AutoCheckLangView),
                                                 new PropertyMetadata(null
                                                 , async (s, e) =>
                                                 {
                                                     if (s is AutoCheckLangView This
                                                     && e.NewValue is string TransText
                                                     && This.AutoCheckType == AutoCheckType.AutoCheck)
                                                     {
                                                         await This.GetAutoCheckLangFromServer();
                                                     }
                                                 }));
        public string TransText
        {
            get { return (string)GetValue(TransTextProperty); }
            set { SetValue(TransTextProperty, value); }
        }

        /// <summary>
        /// Any change of IsDisplayWithFlag, to true or to false, reruns Init, which rebuilds Langs
        /// and restores the stored pair; a true value switches Init to the drag storage keys, and
        /// nothing switches them back.
        /// </summary>
        public static readonly DependencyProperty IsDisplayWithFlagProperty = DependencyProperty.Register("IsDisplayWithFlag", typeof(bool), typeof(AutoCheckLangView),
                                                          new UIPropertyMetadata(false,
                                                          ((s, e) =>
                                                          {
                                                              if (s is AutoCheckLangView This && e.NewValue is bool IsDisplayWithFlag)
                                                              {
                                                                  This.Init();
                                                              }
                                                          })));

        public static readonly DependencyProperty SourceLangProperty = DependencyProperty.Register("SourceLang", typeof(FlagModel), typeof(AutoCheckLangView)
                                                                       , new PropertyMetadata(null
                                                                       , (s, e) =>
                                                                       {
                                                                           if (s is AutoCheckLangView This && e.NewValue is FlagModel newsource)
                                                                           {
                                                                               // Picking the current target as source swaps the
                                                                               // sides: the target takes the old source. Example:
                                                                               // Source en, Target zh, new source zh gives Target
                                                                               // en. IsChangeFromSourceLang keeps the target
                                                                               // callback from posting, so only one
                                                                               // StartDragTranslateText goes out.
                                                                               if (e.OldValue is FlagModel oldsource && newsource == This.TargetLang)
                                                                               {
                                                                                   This.IsChangeFromSourceLang = true;
                                                                                   This.TargetLang = oldsource;
                                                                                   This.IsChangeFromSourceLang = false;
                                                                               }
                                                                               // Reached when there was no old source to swap in;
                                                                               // the target moves to the first language other than
                                                                               // the new source, and First throws if Langs holds no
                                                                               // other language.
                                                                               if (newsource != null && newsource == This.TargetLang)
                                                                               {
                                                                                   This.IsChangeFromSourceLang = true;
                                                                                   This.TargetLang = This.Langs.Where(X => X != newsource).First();
                                                                                   This.IsChangeFromSourceLang = false;
                                                                               }

                                                                               // IsChangeFromTargetLang is true when this change
                                                                               // comes from the swap in the target callback, which
                                                                               // then handles the posting itself.
                                                                               if (!This.IsChangeFromTargetLang)
                                                                               {
                                                                                   Console.WriteLine("Translate from sourcelang changed!");
                                                                                   MessageBase.Notify("StartDragTranslateText", "");
                                                                               }
                                                                               else
                                                                               {
                                                                                   Console.WriteLine("sourcelang changed after targetlangchanged!");
                                                                               }
                                                                               // The key comes from Init, so the text and drag
                                                                               // instances keep separate stored pairs.
                                                                               LocalClientService.SetDicStrsTableData(This.SourceTextLangCodeString, newsource.LangCode);

                                                                               // Switching the mode here also persists TextCode
                                                                               // through the AutoCheckType setter.
                                                                               if (CacheService.Current.IsDragToTranslating && This.AutoCheckType != AutoCheckType.TextCode)
                                                                               {
                                                                                   This.AutoCheckType = AutoCheckType.TextCode;
                                                                               }
                                                                               // Both helpers assign SourceLang the value it
                                                                               // already has, so this callback is not entered
                                                                               // again; they only refresh DisplayName and the
                                                                               // checked state.
                                                                               switch (This.AutoCheckType)
                                                                               {
                                                                                   case AutoCheckType.AutoCheck:
                                                                                       This.SetAutoCheckLang(newsource);
                                                                                       break;
                                                                                   case AutoCheckType.TextCode:
                                                                                       This.SetTextCheckLang(newsource);
                                                                                       break;
                                                                               }
                                                                           }
                                                                           else
                                                                           if (e.OldValue != null && e.NewValue == null)
                                                                           {
                                                                               //如果是靠鼠标拖动翻译，那此处表示从指定的模式变成了自动检测模式
                                                                               Console.WriteLine("ToAutoCheckType");
                                                                               // Clearing a source that was set, as a failed
                                                                               // detection does through SetAutoCheckLang(null),
                                                                               // also posts StartDragTranslateText; no code is
                                                                               // stored in that case.
                                                                               MessageBase.Notify("StartDragTranslateText", "");
                                                                           }
                                                                       }));

        public FlagModel SourceLang
        {
            get { return (FlagModel)GetValue(SourceLangProperty); }
            set { SetValue(SourceLangProperty, value); }
        }
        /// <summary>
        /// True only around the swap inside the SourceLang callback, so the TargetLang callback can
        /// tell that swap from a user change.
        /// </summary>
        private bool IsChangeFromSourceLang = false;
        public static readonly DependencyProperty TargetLangProperty = DependencyProperty.Register("TargetLang", typeof(FlagModel), typeof(AutoCheckLangView)
                                                                       , new PropertyMetadata(null
                                                                       , (s, e) =>
                                                                       {
                                                                           if (s is AutoCheckLangView This && e.NewValue is FlagModel newtarget)
                                                                           {
                                                                               // Mirror of the source swap: picking the current
                                                                               // source as target gives the source the old target,
                                                                               // and IsChangeFromTargetLang keeps the source
                                                                               // callback from posting. Setting TargetLang to null
                                                                               // runs none of this, and unlike the source side
                                                                               // there is no fallback when no old target exists.
                                                                               if (e.OldValue is FlagModel oldtarget && newtarget == This.SourceLang)
                                                                               {
                                                                                   This.IsChangeFromTargetLang = true;
                                                                                   This.SourceLang = oldtarget;
                                                                                   This.IsChangeFromTargetLang = false;
                                                                               }

                                                                               if (newtarget != null)
                                                                               {
                                                                                   // Stored under the key Init chose; when the change
                                                                                   // comes from the source swap, the code is still
                                                                                   // stored but nothing is posted.
                                                                                   LocalClientService.SetDicStrsTableData(This.TargetTextLangCodeString, newtarget.LangCode);
                                                                                   if (!This.IsChangeFromSourceLang)
                                                                                   {
                                                                                       Console.WriteLine("Translate from targetlang changed!");
                                                                                       MessageBase.Notify("StartDragTranslateText", "");
                                                                                   }
                                                                                   else
                                                                                   {
                                                                                       Console.WriteLine("targetlang changed after sourcelangchanged!");
                                                                                   }
                                                                               }
                                                                           }
                                                                       }));

        public FlagModel TargetLang
        {
            get { return (FlagModel)GetValue(TargetLangProperty); }
            set { SetValue(TargetLangProperty, value); }
        }
        /// <summary>
        /// True only around the swap inside the TargetLang callback, so the SourceLang callback
        /// posts nothing for that swap.
        /// </summary>
        private bool IsChangeFromTargetLang = false;
        /// <summary>
        /// Used to register the two message handlers in the constructor.
        /// </summary>
        private ViewModelBase ViewModelBase = new ViewModelBase();

        /// <summary>
        /// SetLangs replaces Langs as a whole; the change callback has an empty body.
        /// </summary>
        public static readonly DependencyProperty LangsProperty = DependencyProperty.Register("Langs"
                                                               , typeof(System.Collections.ObjectModel.ObservableCollection<FlagModel>)
                                                               , typeof(AutoCheckLangView)
                                                               , new PropertyMetadata(null, async (S, E) =>
                                                               {

                                                               }));
        public System.Collections.ObjectModel.ObservableCollection<FlagModel> Langs
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<FlagModel>)GetValue(LangsProperty); }
            set { SetValue(LangsProperty, value); }
        }

        #endregion

        #region PROPERTIES
        private FlagModel _AutoCheckModel = null;
        /// <summary>
        /// Created on the first auto-detect; after that SetAutoCheckLang only sets its
        /// IsSourceChecked to true.
        /// </summary>
        public FlagModel AutoCheckModel
        {
            get { return _AutoCheckModel; }
            set
            {
                _AutoCheckModel = value;
                RaisePropertyChanged("AutoCheckModel");
            }
        }

        private bool _IsTGChecked = false;

        public bool IsTGChecked
        {
            get { return _IsTGChecked; }
            set
            {
                _IsTGChecked = value;
                RaisePropertyChanged("IsTGChecked");
            }
        }

        /// <summary>
        /// Set to true on every Init run; nothing in this class reads it.
        /// </summary>
        public bool isinit = false;
        private AutoCheckType _AutoCheckType = AutoCheckType.AutoCheck;
        /// <summary>
        /// Storage keys for the mode and the two codes; Init replaces all three with
        /// drag-translation keys when IsDisplayWithFlag is true.
        /// </summary>
        private string AutoCheckTypeString = "TextTranslateAutoCheckSourceLangType";
        private string SourceTextLangCodeString = "SourceTextLangCode";
        private string TargetTextLangCodeString = "TargetTextLangCode";
        /// <summary>
        /// Every assignment writes the enum name to local storage, even when the value is
        /// unchanged, and Init parses that name back.
        /// </summary>
        public AutoCheckType AutoCheckType
        {
            get { return _AutoCheckType; }
            set
            {
                _AutoCheckType = value;
                LocalClientService.SetDicStrsTableData(AutoCheckTypeString, value.ToString());
                RaisePropertyChanged("AutoCheckType");
            }
        }

        /// <summary>
        /// 设置内容为自动检测显示
        /// 并显示至SourceLang
        /// </summary>
        /// <param name="flagModel"></param>
        public void SetAutoCheckLang(FlagModel flagModel)
        {
            // AutoCheckLang is assigned first so DisplayName is rebuilt while the mode is
            // AutoCheck; passing null clears SourceLang, which disables LangExChangeCommand.
            AutoCheckLang = flagModel;
            if (AutoCheckModel == null)
            {
                AutoCheckModel = new FlagModel();
            }
            AutoCheckModel.IsSourceChecked = true;
            SourceLang = AutoCheckLang;
        }

        /// <summary>
        /// 设置内容为文本检测显示
        /// 并显示至SourceLang
        /// </summary>
        /// <param name="flagModel"></param>
        public void SetTextCheckLang(FlagModel flagModel)
        {
            // In TextCode mode the CheckLang setter updates DisplayName; a null flagModel leaves
            // DisplayName as it was and clears SourceLang.
            CheckLang = flagModel;
            if (CheckLang != null)
            {
                CheckLang.IsSourceChecked = true;
            }
            SourceLang = CheckLang;
        }

        /// <summary>
        /// 点击自动检测菜单或语言菜单所触发的命令
        /// </summary>
        public RelayCommand SetDisplayCommand { get; set; }

        /// <summary>
        /// 互转语言
        /// </summary>
        public RelayCommand LangExChangeCommand { get; set; }

        private string _DisplayName = null;

        /// <summary>
        /// 显示在上面的名称
        /// 自动检测模式下 = 自动检测(英语)形式
        /// 文本检测模式下 = 英语形式
        /// </summary>
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                _DisplayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        private FlagModel _AutoCheckLang = null;

        /// <summary>
        /// 自动检测的语言
        /// </summary>
        public FlagModel AutoCheckLang
        {
            get { return _AutoCheckLang; }
            set
            {
                _AutoCheckLang = value;
                // DisplayName changes here only in AutoCheck mode. Example: with the auto-detect
                // label L and the name N returned for the code, DisplayName becomes "L(N)"; with
                // no language it is L alone, or empty if L is null.
                if (AutoCheckType == AutoCheckType.AutoCheck)
                {
                    if (value != null)
                    {
                        DisplayName = LangHelper.Language.StringView_AutoDetective
                                  + "(" + GetFlagNameWithLangCode(value.LangCode ?? "") + ")";
                    }
                    else
                    {
                        DisplayName = LangHelper.Language.StringView_AutoDetective ?? "";
                    }
                }
                RaisePropertyChanged("AutoCheckLang");
            }
        }

        private FlagModel _CheckLang = null;
        /// <summary>
        /// 检测的语言
        /// </summary>
        public FlagModel CheckLang
        {
            get { return _CheckLang; }
            set
            {
                _CheckLang = value;
                // Unlike AutoCheckLang, a null value keeps the previous DisplayName.
                if (AutoCheckType == AutoCheckType.TextCode)
                {
                    if (value != null)
                    {
                        DisplayName = GetFlagNameWithLangCode(value.LangCode ?? "");
                    }
                }
                RaisePropertyChanged("CheckLang");
            }
        }

        /// <summary>
        /// The toggle and the drop-down both post LangOpenedAction when they open.
        /// </summary>
        private void Tg_Checked(object sender, RoutedEventArgs e)
        {
            MessageBase.Notify("LangOpenedAction", "");
        }

        private void RadioButton_Click_1(object sender, RoutedEventArgs e)
        {
            // Picking a radio button unchecks the tg toggle.
            tg.IsChecked = false;
        }

        private void Cbright_DropDownOpened(object sender, EventArgs e)
        {
            MessageBase.Notify("LangOpenedAction", "");
        }
        #endregion

        /// <summary>
        /// 刷新语言
        /// (多国语言改变时触发的操作)
        /// </summary>
        private void UpdateUILang()
        {
            // Raising LangCode on each model refreshes every binding to it after the UI language
            // changes; Langs.Any throws if SetLangs has not yet filled Langs.
            if (Langs.Any())
            {
                Langs.ToList().ForEach(x => x.RaisePropertyChanged("LangCode"));
            }
            // Reapplying the current source rebuilds DisplayName with the new language strings;
            // SourceLang keeps its value, so its callback does not run.
            if (AutoCheckType == AutoCheckType.AutoCheck)
            {
                SetAutoCheckLang(SourceLang);
            }
            else
            {
                SetTextCheckLang(SourceLang);
            }
            Langs.All(X => X.IsSourceChecked);
        }

        /// <summary>
        /// 设置显示方式
        /// </summary>
        /// <param name="obj">自动检测标识符AutoCheck或者是FlagModel对象</param>
        /// <returns></returns>
        private async Task SetDisplay(object obj)
        {
            // The mode is set before each path because the CheckLang and AutoCheckLang setters
            // build DisplayName only in their own mode.
            if (obj is FlagModel flag)
            {
                AutoCheckType = AutoCheckType.TextCode;
                SetTextCheckLang(flag);
            }
            else
            {
                AutoCheckType = AutoCheckType.AutoCheck;
                await GetAutoCheckLangFromServer();
            }
        }

        public bool IsDisplayWithFlag
        {
            get { return (bool)GetValue(IsDisplayWithFlagProperty); }
            set { SetValue(IsDisplayWithFlagProperty, value); }
        }

        /// <summary>
        /// 从服务器请求自动检测的语种
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetAutoCheckLangFromServer()
        {
            bool ret = false;
            // Empty or null text skips the request, clears the detected language and returns
            // false.
            if (!string.IsNullOrEmpty(TransText))
            {
                // Example: a reply of EN matches a model whose LangCode is en.
                var sourcelangfromserver
                    = await this.ExecuteRequestTask(ClientManager.Proxy.GetTranslateTextsLangAsync(TransText)
                                                  , nameof(ClientManager.Proxy.GetTranslateTextsLangAsync));
                // The match test and the lookup below both compare lowercased codes.
                if (Langs.Any(X => X.LangCode.ToLower() == sourcelangfromserver.ToString().ToLower()))
                {
                    Lib.Log.Log.Info("Auto Check-> ok ：" + sourcelangfromserver.ToString() + "->" + TransText);
                    var flagModel = Langs.FirstOrDefault(X => X.LangCode.ToLower() == sourcelangfromserver.ToString().ToLower());
                    if (flagModel != null)
                    {
                        ret = true;
                        SetAutoCheckLang(flagModel);
                    }
                    else
                    {
                        Lib.Log.Log.Info("Auto Check-> failed ：" + sourcelangfromserver.ToString() + "-> NO LANGUAGE incurrent users' LANGUAGES");
                    }
                }
                else
                {
                    Console.WriteLine("Detect error Translate!");
                    Lib.Log.Log.Info("Auto Check-> failed ：" + sourcelangfromserver.ToString() + "->" + TransText);
                    // A code outside Langs clears the source; ShowNoDetect is posted only while
                    // the mode is still AutoCheck on the text-translation instance.
                    SetAutoCheckLang(null);
                    if (AutoCheckType == AutoCheckType.AutoCheck && !IsDisplayWithFlag)
                    {
                        MessageBase.Notify("ShowNoDetect", "");
                    }
                }

            }
            else
            {
                SetAutoCheckLang(null);
            }
            // True only when a detected language was applied.
            return ret;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public async void Init()
        {
            // The drag keys are used only when IsDisplayWithFlag is already true at the moment
            // Init runs.
            if (IsDisplayWithFlag)
            {
                AutoCheckTypeString = "DragTranslateAutoCheckSourceLangType";
                SourceTextLangCodeString = "SourceDragLangCode";
                TargetTextLangCodeString = "TargetDragLangCode";
            }

            isinit = true;
            var isautocheck = LocalClientService.GetDicStrsTableData(AutoCheckTypeString);
            // With nothing stored the mode defaults to AutoCheck, which the setter then stores;
            // Enum.Parse throws on a stored name that is not an AutoCheckType member.
            if (string.IsNullOrEmpty(isautocheck))
            {
                AutoCheckType = AutoCheckType.AutoCheck;
            }
            else
            {
                AutoCheckType = (AutoCheckType)Enum.Parse(typeof(AutoCheckType), isautocheck);
            }

            // GetUserFlagsWithAll never awaits, so this await completes synchronously and Langs
            // and TargetLang are set before Init returns; because Init is async void, an exception
            // thrown inside it goes to the synchronization context instead of the caller.
            await SetLangs();

        }

        private void AutoCheckLangView_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// 获取语言Language以及上一次记录的源语言和目标语言
        /// </summary>
        private void GetLangAndFlags()
        {
            // At least two languages are needed so that a target different from the source always
            // exists; fewer throws.
            if (Langs != null && Langs.Any() && Langs.Count >= 2)
            {
                var sourcetextlangcode = LocalClientService.GetDicStrsTableData(SourceTextLangCodeString);
                var targettextlangcode = LocalClientService.GetDicStrsTableData(TargetTextLangCodeString);

                FlagModel sourceLang;
                if (string.IsNullOrEmpty(sourcetextlangcode))
                {
                    sourceLang = Langs.First();
                }
                else
                {
                    // A stored source code missing from Langs falls back to the first language.
                    if (Langs.Any(x => x.LangCode == sourcetextlangcode))
                    {
                        sourceLang = Langs.First(x => x.LangCode == sourcetextlangcode);
                    }
                    else
                    {
                        sourceLang = Langs.First();
                    }
                }

                // A target code that is empty or not in Langs falls back to the first language
                // whose code differs from the source. Example: Langs en, zh, ja, stored source ja
                // and nothing stored for the target give source ja and target en.
                if (string.IsNullOrEmpty(targettextlangcode) && targettextlangcode != sourcetextlangcode)
                {
                    // Setting TargetLang runs its callback, which already stores the code and
                    // posts StartDragTranslateText; SourceLang has not been set at this point.
                    TargetLang = Langs.Where(x => x.LangCode != sourceLang.LangCode).First();
                }
                else
                {
                    if (Langs.Any(x => x.LangCode == targettextlangcode))
                    {
                        TargetLang = Langs.First(x => x.LangCode == targettextlangcode);
                    }
                    else
                    {
                        TargetLang = Langs.Where(x => x.LangCode != sourceLang.LangCode).First();
                    }
                }
                // Both codes are stored again, so any fallback chosen above becomes the saved
                // pair.
                LocalClientService.SetDicStrsTableData(SourceTextLangCodeString, sourceLang.LangCode);
                LocalClientService.SetDicStrsTableData(TargetTextLangCodeString, TargetLang.LangCode);
                // SourceLang is applied only through the command: TextCode sets the restored
                // source, while AutoCheck ignores it and asks the server about TransText, setting
                // SourceLang to null when the text is empty.
                switch (AutoCheckType)
                {
                    case AutoCheckType.AutoCheck:
                        SetDisplayCommand.Execute("AutoCheck");
                        break;
                    case AutoCheckType.TextCode:
                        SetDisplayCommand.Execute(sourceLang);
                        break;
                }
            }
            else
            {
                throw new Exception("Languages is less than 2 from server!");
            }
        }

        /// <summary>
        /// 设置语言集
        /// </summary>
        /// <returns></returns>
        private async Task SetLangs()
        {
            // Every Init run replaces Langs with a fresh collection before GetLangAndFlags reads
            // it.
            var flags = await GetUserFlagsWithAll();
            Langs = new System.Collections.ObjectModel.ObservableCollection<FlagModel>(flags);
            GetLangAndFlags();
        }

        /// <summary>
        /// 获取语言集
        /// </summary>
        /// <returns></returns>
        public async Task<List<FlagModel>> GetUserFlagsWithAll()
        {
            // Each call creates new FlagModel objects that copy only LangCode from
            // CacheService.Current.AllFlags, so their other fields keep FlagModel defaults; the
            // method contains no await and returns a completed task.
            return CacheService.Current.AllFlags.Select(X => new FlagModel { LangCode = X.LangCode }).ToList();
        }

        /// <summary>
        /// 通过语言代码获取本地化的字符串
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private string GetFlagNameWithLangCode(string code)
        {
            // Callers pass the LangCode, or an empty string when it is null.
            return code.ToLangString(ToLangType.Language);
        }

        public bool IsInDesignMode(Control control)
        {
            // True inside a XAML designer, in which case the constructor skips DataContext and
            // Init.
            return DesignerProperties.GetIsInDesignMode(control);
        }
    }
}
