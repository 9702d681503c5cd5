/*
 * Carries one file's translation request together with its live state for binding. Every property
 * stores its value and raises PropertyChanged with its own name on each set, even when the value
 * is unchanged. Program.cs fills the request side (paths, language codes, mode and detection
 * flags), hands the model to TranslateViewModel, waits, and then reports Status, TargetPath and
 * Message. The progress fields, the cancel command and the token source are plain state with no
 * checks, so keeping them consistent rests on whoever sets them.
 */
using System.Threading;
using Client.Common.ViewModel;
using Client.EntityModels.Enums;
using Client.Modules.Components.Enums;
using Core.Model;

namespace Client.Modules.Components.Models
{
    /// <summary>
    /// One file to translate, and its progress and result.
    /// </summary>
    public class TranslateModel : ViewModelBase
    {
        private string _SourcePath;
        /// <summary>
        /// Program.cs stores Path.GetFullPath of its argument here, so a relative path is resolved
        /// against the working directory.
        /// </summary>
        public string SourcePath
        {
            get { return _SourcePath; }
            set { _SourcePath = value; RaisePropertyChanged("SourcePath"); }
        }

        private string _TargetPath;
        /// <summary>
        /// Null until set; Program.cs prints it whatever the outcome.
        /// </summary>
        public string TargetPath
        {
            get { return _TargetPath; }
            set { _TargetPath = value; RaisePropertyChanged("TargetPath"); }
        }

        private string _SourceLang;
        /// <summary>
        /// A language code string such as "en"; Program.cs passes its arguments through unchecked,
        /// while TranslateParam takes LanguageType values, whose member names are the same codes.
        /// </summary>
        public string SourceLang
        {
            get { return _SourceLang; }
            set { _SourceLang = value; RaisePropertyChanged("SourceLang"); }
        }

        private string _TargetLang;
        public string TargetLang
        {
            get { return _TargetLang; }
            set { _TargetLang = value; RaisePropertyChanged("TargetLang"); }
        }

        private bool _IsDetectSource;
        public bool IsDetectSource
        {
            get { return _IsDetectSource; }
            set { _IsDetectSource = value; RaisePropertyChanged("IsDetectSource"); }
        }

        private bool _IsCountinueTransWhenDetectSourceWrong;
        public bool IsCountinueTransWhenDetectSourceWrong
        {
            get { return _IsCountinueTransWhenDetectSourceWrong; }
            set { _IsCountinueTransWhenDetectSourceWrong = value; RaisePropertyChanged("IsCountinueTransWhenDetectSourceWrong"); }
        }

        private string _TranslateDir;
        public string TranslateDir
        {
            get { return _TranslateDir; }
            set { _TranslateDir = value; RaisePropertyChanged("TranslateDir"); }
        }

        private TgtFileTypeForPdfOrImage _OutputType;
        public TgtFileTypeForPdfOrImage OutputType
        {
            get { return _OutputType; }
            set { _OutputType = value; RaisePropertyChanged("OutputType"); }
        }

        private string _TranslateMode;
        /// <summary>
        /// Program.cs sets "faster", which matches a Core.Model.TranslateMode member name.
        /// </summary>
        public string TranslateMode
        {
            get { return _TranslateMode; }
            set { _TranslateMode = value; RaisePropertyChanged("TranslateMode"); }
        }

        private int? _SplitPages;
        /// <summary>
        /// Nullable like TranslateParam.SplitPages, where null means no split.
        /// </summary>
        public int? SplitPages
        {
            get { return _SplitPages; }
            set { _SplitPages = value; RaisePropertyChanged("SplitPages"); }
        }

        private string _DoubleLangType;
        /// <summary>
        /// Program.cs sets "None", which matches an EBilingualType member name.
        /// </summary>
        public string DoubleLangType
        {
            get { return _DoubleLangType; }
            set { _DoubleLangType = value; RaisePropertyChanged("DoubleLangType"); }
        }

        private string _SecretLevel;
        public string SecretLevel
        {
            get { return _SecretLevel; }
            set { _SecretLevel = value; RaisePropertyChanged("SecretLevel"); }
        }

        private TranslateStatus _Status;
        /// <summary>
        /// 翻译中 is the zero member, so a new model already reads as it before any run; after a
        /// confirmed retry, Program.cs polls until Status moves off it.
        /// </summary>
        public TranslateStatus Status
        {
            get { return _Status; }
            set { _Status = value; RaisePropertyChanged("Status"); }
        }

        private TranslateCompleteStatus _CompleteStatus;
        public TranslateCompleteStatus CompleteStatus
        {
            get { return _CompleteStatus; }
            set { _CompleteStatus = value; RaisePropertyChanged("CompleteStatus"); }
        }

        private TransFileType _CompleteFileType;
        public TransFileType CompleteFileType
        {
            get { return _CompleteFileType; }
            set { _CompleteFileType = value; RaisePropertyChanged("CompleteFileType"); }
        }

        private string _Message;
        public string Message
        {
            get { return _Message; }
            set { _Message = value; RaisePropertyChanged("Message"); }
        }

        private bool _IsComplete;
        public bool IsComplete
        {
            get { return _IsComplete; }
            set { _IsComplete = value; RaisePropertyChanged("IsComplete"); }
        }

        private bool _IsSplit;
        public bool IsSplit
        {
            get { return _IsSplit; }
            set { _IsSplit = value; RaisePropertyChanged("IsSplit"); }
        }

        private int _CurrentSplitIndex;
        /// <summary>
        /// CS_TranslateStep.Index counts parts from 0; this field is neither bounded nor checked
        /// against TotalSplitCount.
        /// </summary>
        public int CurrentSplitIndex
        {
            get { return _CurrentSplitIndex; }
            set { _CurrentSplitIndex = value; RaisePropertyChanged("CurrentSplitIndex"); }
        }

        private int _TotalSplitCount;
        public int TotalSplitCount
        {
            get { return _TotalSplitCount; }
            set { _TotalSplitCount = value; RaisePropertyChanged("TotalSplitCount"); }
        }

        private double _Percent;
        /// <summary>
        /// Not clamped; any double is stored and raised.
        /// </summary>
        public double Percent
        {
            get { return _Percent; }
            set { _Percent = value; RaisePropertyChanged("Percent"); }
        }

        private RelayCommand _CancelCommand;
        public RelayCommand CancelCommand
        {
            get { return _CancelCommand; }
            set { _CancelCommand = value; RaisePropertyChanged("CancelCommand"); }
        }

        private CancellationTokenSource _CancellationTokenSource;
        /// <summary>
        /// Replacing the source neither cancels nor disposes the old one, and tokens already taken
        /// from it stay tied to the old source.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource
        {
            get { return _CancellationTokenSource; }
            set { _CancellationTokenSource = value; RaisePropertyChanged("CancellationTokenSource"); }
        }

        private bool _IsToDel;
        public bool IsToDel
        {
            get { return _IsToDel; }
            set { _IsToDel = value; RaisePropertyChanged("IsToDel"); }
        }
    }
}
