/*
 * Dashboard widget contract: a Guid id, content and thumbnail objects, a configuration, both a
 * WidgetID and a WidgetTypeId, a factory key, support flags and a Refresh event.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    public interface IWidget
    {
        IConfigExtended Configuration { get; set; }
        object Content { get; set; }
        Guid Id { get; set; }
        bool SupportsConfig { get; set; }
        bool SupportsRefresh { get; set; }
        object Thumbnail { get; set; }
        WidgetID Type { get; set; }
        string WidgetFactoryKey { get; set; }
        WidgetTypeId WidgetType { get; set; }
        event EventHandler<EventArgs> Refresh;
    }
}
