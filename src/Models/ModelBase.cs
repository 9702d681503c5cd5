/*
 * An empty base for this module's models that adds nothing to ViewModelBase.
 */
using Client.Common.ViewModel;

namespace Client.Modules.LoginV2.Models
{
    public class ModelBase : ViewModelBase
    {
    }
}
