/*
 * Abstract base adding a Save method and Import and Export commands to ViewModelBase.
 */
using RalnoRa.Utils;

namespace RalnoRa.Framework
{

    public abstract class AccountingViewModel : ViewModelBase
    {       
        public abstract void Save();
        public abstract DelegateCommand<CommandParameter> Import { get; }
        public abstract DelegateCommand<CommandParameter> Export { get; }
    }
}
