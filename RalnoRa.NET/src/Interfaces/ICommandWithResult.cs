/*
 * Adds a typed, read-only Result to the ICommand contract.
 */
using System.Windows.Input;

namespace RalnoRa.Interfaces
{
    public interface ICommandWithResult<T> : ICommand
    {
        T Result { get; }
    }
}
