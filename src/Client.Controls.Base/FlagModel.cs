/*
 * Bindable language entry. Each setter stores its value and raises PropertyChanged with the
 * property's name, even when the value is unchanged.
 */
using Client.Common.ViewModel;

namespace Client.Controls.Base
{
    /// <summary>
    /// One of the user's languages.
    /// </summary>
    public class FlagModel : ViewModelBase
    {
        private string _LangCode;
        /// <summary>
        /// Program.cs fills this with LanguageType member names, skipping the first, unknown.
        /// </summary>
        public string LangCode
        {
            get { return _LangCode; }
            set { _LangCode = value; RaisePropertyChanged("LangCode"); }
        }

        private bool _IsSourceChecked;
        public bool IsSourceChecked
        {
            get { return _IsSourceChecked; }
            set { _IsSourceChecked = value; RaisePropertyChanged("IsSourceChecked"); }
        }

        private string _ImageUrl;
        public string ImageUrl
        {
            get { return _ImageUrl; }
            set { _ImageUrl = value; RaisePropertyChanged("ImageUrl"); }
        }
    }
}
