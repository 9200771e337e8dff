/*
 * MEF-exported command plug-in: a command key and description inside a group, a sort Order, two
 * icon URIs and the DelegateCommand to run.
 */
using System;
using System.ComponentModel.Composition;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Extendable_Interfaces
{
    [InheritedExport(typeof(IXDApiExecutable))]
    public interface IXDApiExecutable
    {
        /// <summary>
        /// Here CanBeLoaded is a property, whereas ITaskScheduler declares it as a method.
        /// </summary>
        bool CanBeLoaded { get; }
        string CommandKey { get; }
        string CommandDescription { get; }
        string GroupKey { get; }
        string GroupDescription { get; }
        int Order { get; }
        Uri Icon16 { get; }
        Uri Icon32 { get; }
        DelegateCommand<CommandParameter> ExecuteCommand { get; }
    }
}
