/*
 * DelegateCommand wraps an execute action and an optional can-execute predicate under a fixed
 * string id, along with display data such as description, picture and action keys. CanExecute
 * consults the predicate only when the OS version check passes; otherwise it allows execution.
 * Dispose and the finalizer drop the delegates and event subscribers, after which Execute does
 * nothing. CommandParameter carries an action name, a category, up to three types and extra data.
 * SearchableCommand pairs an id, name, icon and parameter with a tree path that only its
 * constructor sets.
 */
using System;
using System.Windows.Input;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    public class DelegateCommand<T> : ICommand<T>, IDisposable
    {
        public string FuncionName { get; set; }

        public string DefaultAction { get; set; }

        /// <summary>
        /// Creates new command.
        /// </summary>
        /// <param name="execute">Execute method.</param>
        public DelegateCommand(string id, Action<T> execute)
            : this(id, execute, null)
        {
        }

        /// <summary>
        /// Creates new command.
        /// </summary>
        /// <param name="execute">Execute method.</param>
        /// <param name="canExecute">CanExecute method.</param>
        public DelegateCommand(string id, Action<T> execute, Func<T, bool> canExecute)
        {
            _id = id;
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// The finalizer detaches CanExecuteChanged subscribers.
        /// </summary>
        ~DelegateCommand()
        {
            CanExecuteChanged = null;
        }

        /// <summary>
        /// Replacing the predicate does not raise CanExecuteChanged; observers see the change only
        /// after OnCanExecuteChanged is called.
        /// </summary>
        public Func<T, bool> CanExecuteDelegate
        {
            get { return _canExecute; }

            set
            {
                _canExecute = value;
            }
        }

        /// <summary>
        /// Handle Execute call.
        /// </summary>
        /// <param name="parameter">Generic parameter.</param>
        public void Execute(T parameter)
        {
            // After Dispose the action is null, so Execute silently does nothing.
            if (_execute != null)
            {
                _execute(parameter);
            }
        }

        /// <summary>
        /// Handles CanExecute call.
        /// </summary>
        /// <param name="parameter">Generic parameter.</param>
        public bool CanExecute(T parameter)
        {
            // Below version 6.2 this returns true regardless of the predicate. A null predicate,
            // including after Dispose, also gives true.
            if (IsWindowsVersionAboveWin7())
                return _canExecute == null ? true : _canExecute(parameter);
            else
                return true;
        }

        /// <summary>
        /// Event for updating links associated with this command.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Delegate for execute method.
        /// </summary>
        private Action<T> _execute;

        /// <summary>
        /// Delegate for CanExecute method.
        /// </summary>
        private Func<T, bool> _canExecute;

        ///<summary>
        /// RaiseChanged for observers.
        ///</summary>
        internal void OnCanExecuteChanged()
        {
            // Internal, so only code in the same assembly can notify observers. It sends plain
            // EventArgs.
            if (CanExecuteChanged!=null)
                CanExecuteChanged(this, new EventArgs());
            
        }

        private string _id;
        public string Id
        {
            get { return _id; }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        private string _picture;
        public string Picture
        {
            get { return _picture; }
            set { _picture = value; }
        }


        private string _actionKeys;
        public string ActionKeys
        {
            get { return _actionKeys; }
            set { _actionKeys = value; }
        }

        /// <summary>
        /// Maps the platform and the major and minor version of Environment.OSVersion to a label.
        /// Combinations without a case stay "Unknown": for example, Win32NT 10.0 has no major-10
        /// case, and 6.3 has no minor-3 case.
        /// </summary>
        internal string GetOSVersion()
        {
            string osVersion = "Unknown";
            OperatingSystem os = Environment.OSVersion;
            Version vs = os.Version;
            switch (os.Platform)
            {
                case System.PlatformID.Win32S:
                    osVersion = "Windows 3.1";
                    break;
                case System.PlatformID.Win32Windows:
                    switch (vs.Minor)
                    {
                        case 0:
                            osVersion = "Windows 95";
                            break;
                        case 10:
                            if (vs.Revision.ToString()=="2222A")
                                osVersion = "Windows 98 Second Edition";
                            else
                                osVersion = "Windows 98";
                            break;
                        case 90:
                            osVersion = "Windows ME";
                            break;
                    }
                    break;
                case System.PlatformID.Win32NT:
                    switch (vs.Major)
                    {
                        case 3:
                            osVersion = "Windows NT 3.51";
                            break;
                        case 4:
                            osVersion = "Windows NT 4.0";
                            break;
                        case 5:
                            switch (vs.Minor)
                            {
                                case 0:
                                    osVersion = "Windows 2000";
                                    break;
                                case 1:
                                    osVersion = "Windows XP";
                                    break;
                                case 2:
                                    osVersion = "Windows 2003";
                                    break;
                            }
                            break;
                        case 6:
                            switch (vs.Minor)
                            {
                                case 0:
                                    osVersion = "Windows Vista";
                                    break;
                                case 1:
                                    osVersion = "Windows 2008";
                                    break;
                                case 2:
                                    osVersion = "Windows 7";
                                    break;
                            }

                            break;
                    }
                    break;
                case System.PlatformID.WinCE:
                    osVersion = "Windows CE";
                    break;
                case System.PlatformID.Unix:
                    osVersion = "Unix";
                    break;
            }
            return osVersion;   
        }


        /// <summary>
        /// Returns false for major versions below 6 or for 6.0 and 6.1. For example, 6.1 gives
        /// false, while 6.2 and 10.0 give true.
        /// </summary>
        public static bool IsWindowsVersionAboveWin7()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Version.Major < 6 || (os.Version.Major == 6 && os.Version.Minor < 2))
                return false;
            return true;
        }

        /// <summary>
        /// Clears subscribers and both delegates. The command can still be called afterwards, but
        /// Execute does nothing and CanExecute returns true.
        /// </summary>
        public void Dispose()
        {
            this.CanExecuteChanged = null;
            _execute = null;
            _canExecute = null;
        }
    }

    public class CommandParameter
    {
        public string CommandId { get { return _commandId; } set { _commandId = value; } }

        public string Action { get { return _action; } set { _action = value; } }
        public string ActionCategory { get { return _actionCategory; } set { _actionCategory = value; } }

        private Type _parameter1;
        private Type _parameter2;
        private Type _parameter3;

        private string _action = String.Empty;
        private string _actionCategory = String.Empty;
        private string _commandId = String.Empty;

        /// <summary>
        /// The string constructors chain to the three-type constructor with nulls, so all three
        /// types start null.
        /// </summary>
        public CommandParameter(string action) : this(null, null, null)
        {
            this._action = action;
        }

        public CommandParameter(string action, string category) : this(null, null, null)
        {
            this._action = action;
            this._actionCategory = category;
        }

        public CommandParameter(Type t1)
            : this(t1, null, null)
        {
        }

        public CommandParameter(Type t1, Type t2)
            : this(t1, t2, null)
        {
        }
        public CommandParameter(Type t1, Type t2, Type t3)
        {
            _parameter1 = t1;
            _parameter2 = t2;
            _parameter3 = t3;
        }

        public Type Parameter1 { get { return _parameter1; } set { _parameter1 = value; } }
        public Type Parameter2 { get { return _parameter2; } set { _parameter2 = value; } }
        public Type Parameter3 { get { return _parameter3; } set { _parameter3 = value; } }
        public Object ExtraData { get; set; }
    }

    [ClassTranslation(45008, 45006)]
    public class SearchableCommand
    {

        public string Id { get; set; }
        public string CommandName { get; set; }
        public Uri Icon { get; set; }
        /// <summary>
        /// The private setter means only the constructor fixes the tree path.
        /// </summary>
        public string TreePath { get; private set; }
        public CommandParameter Parameter { get; set; }

        /// <summary>
        /// Yields an empty id and name, with a null icon, parameter and tree path.
        /// </summary>
        public SearchableCommand() : this("", "", null, null, null)
        {}

        public SearchableCommand(string commandId, string commandName, Uri icon32x32, CommandParameter cmdParam, string treePath)
        {

            this.Id = commandId;
            this.CommandName = commandName;
            this.Parameter = cmdParam;
            this.Icon = icon32x32;
            this.TreePath = treePath;

        }


    }
}
