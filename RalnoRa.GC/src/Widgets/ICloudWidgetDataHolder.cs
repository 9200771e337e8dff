/*
 * Contract for reports that expose widget rows as dictionaries plus a session timestamp.
 */
using RalnoRa.Entities;
using System;
using System.Collections.Generic;

namespace RalnoRa.GC.Widgets
{
    interface ICloudWidgetDataHolder
    {
        List<Dictionary<string, object>> WidgetValues { get; }
        DateTime SessionDate { get; set; }
    }
}
