using System;
using System.Collections.Generic;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Holds the commands each view registers for its menu buttons, by view id and command id
    /// (the button's key). Registering an id again replaces the command.
    /// </summary>
    public static class CommandBroker
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, Dictionary<string, DelegateCommand<CommandParameter>>> _viewCommands =
            new Dictionary<string, Dictionary<string, DelegateCommand<CommandParameter>>>(StringComparer.InvariantCultureIgnoreCase);

        public static void RegisterViewCommand(string viewId, DelegateCommand<CommandParameter> command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            lock (_lock)
            {
                Dictionary<string, DelegateCommand<CommandParameter>> commands;
                if (!_viewCommands.TryGetValue(viewId ?? string.Empty, out commands))
                {
                    commands = new Dictionary<string, DelegateCommand<CommandParameter>>(StringComparer.InvariantCultureIgnoreCase);
                    _viewCommands[viewId ?? string.Empty] = commands;
                }
                commands[command.Id ?? string.Empty] = command;
            }
        }
    }
}
