/*
 * MEF-exported contract for a schedulable task type. It has a Guid id, a name and a description.
 * Settings move between BaseRequestItem lists and IConfig, and a ScheduledTask is built from
 * IConfig settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Extendable_Interfaces
{
    [InheritedExport(typeof(ITaskScheduler))]
    public interface ITaskScheduler
    {
        Guid Id { get; }
        String TaskName { get; }
        String TaskDescription { get; }
        Boolean SupportsCustomConfig { get; }
        FunctionResponse<IConfig> ShowConfig();
        List<BaseRequestItem> Settings { get; }
        IConfig CreateSettings();
        IConfig CreateSettings(List<BaseRequestItem> baseRequestItems);
        /// <summary>
        /// This overload works in the other direction, producing request items from an existing
        /// ScheduledTask.
        /// </summary>
        List<BaseRequestItem> CreateSettings(ScheduledTask task);
        ScheduledTask CreateTask(IConfig settings);
        Boolean CanBeLoaded();
    }
}
