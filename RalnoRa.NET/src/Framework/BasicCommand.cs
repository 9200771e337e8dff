/*
 * Wraps an action and an optional condition as a command. Execute runs the action only when
 * CanExecute is true, and with no condition CanExecute is always true. RaiseCanExecuteChanged lets
 * callers tell listeners to ask CanExecute again.
 */
using System;

namespace RalnoRa.Framework
{
    /// <summary>
    /// A parameterless command: runs the action given, when CanExecute allows it.
    /// </summary>
    public class BasicCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public BasicCommand(Action execute) : this(execute, null)
        {
        }

        public BasicCommand(Action execute, Func<bool> canExecute)
        {
            // A null action is refused here, so Execute never invokes null; a null condition is
            // allowed.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute()
        {
            // Execute checks the condition itself, so calling it while the command is disabled
            // does nothing instead of throwing.
            if (CanExecute())
            {
                _execute();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
