using RalnoRa.Entities.AirMenu;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    /// <summary>
    /// The log of the AirMenu order import: raw pieces of an order as they are read, and the
    /// nodes of a menu tree that were left out.
    /// </summary>
    public static class AirMenuManager
    {
        public static void AirMenuDebug(string message)
        {
            Log.Write("AirMenu: " + message);
        }

        /// <summary>
        /// Logs a node of the order's menu tree with the reason it was skipped.
        /// </summary>
        public static void LogIMenuRelation(AmRelation relation, string message)
        {
            Log.Write(string.Format("AirMenu: {0} ({1} \"{2}\")", message, relation?.MenuRelation, relation?.Title));
        }
    }
}
