/*
 * Wraps SaleZoneAreaOnlineReport in a DynamicWidgetTable titled with translated text 45137. The
 * factory creates one and fills its parameters from the given DashboardWidget, with middleware
 * mode off.
 */
using RalnoRa.Framework;
using RalnoRa.Utils.Localization;
using RalnoRa.Utils;

namespace RalnoRa.GC.Widgets
{
    [ClassTranslation(45137)]
    public class SaleZoneAreaOnline : DynamicWidgetTable
    {
        public SaleZoneAreaOnline() : base(typeof(SaleZoneAreaOnlineReport), Language.Translate(45137))
        {
        }
    }

    public class SaleZoneAreaOnlineFactory : ICloudWidgetFactory
    {
        public ICloudWidget CreateWidgetData(DashboardWidget widget)
        {
            var ret = new SaleZoneAreaOnline();
            ret.FillWidgetParamValues(widget, isMiddleWare: false);
            return ret;
        }
    }
}
