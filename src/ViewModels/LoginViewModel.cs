/*
 * Adds a nested FlagType enum to the partial LoginViewModel, with three named values (Small,
 * Selected and Normal); no code in this file reads or assigns them.
 */
using Client.Common;
using Client.Common.ViewModel;
using Client.Controls;
using Client.Controls.ViewModel;
using Client.Service.StaticService;
using Client.Service.WcfService;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;

namespace Client.Modules.LoginV2.ViewModels
{
    public partial class LoginViewModel : ViewModelBase
    {
        public enum FlagType
        {
            Small,
            Selected,
            Normal

        }
    }
}
