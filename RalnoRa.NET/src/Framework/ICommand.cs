/*
 * Typed command contract shaped like WPF's ICommand but with a T parameter.
 */
using System;

namespace RalnoRa.Framework
{
    public interface ICommand<T>
    {
        void Execute(T parameter);
        Boolean CanExecute(T parameter);
        event EventHandler CanExecuteChanged;
    }
}
