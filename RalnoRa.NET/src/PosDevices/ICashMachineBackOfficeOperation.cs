using System.Windows;
using System.ComponentModel.Composition;
using RalnoRa.Framework;

namespace RalnoRa.PosDevices
{
    /// <summary>
    /// Kept separate from ICashMachine and carries no InheritedExport.
    /// </summary>
    public interface ICashMachineBackOfficeOperation
    {
        /// <summary>
        /// Operação que mostra a pasta do Back Office do driver
        /// </summary>
        BasicCommand ShowBackOfficeOperation { get; }

    }
}
