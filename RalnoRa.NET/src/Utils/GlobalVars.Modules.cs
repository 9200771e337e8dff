using System;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Configuration objects of optional modules (points, SMS, cash machine) and the kitchen
    /// weight notifications received from other terminals.
    /// </summary>
    public static partial class GlobalVars
    {
        /// <summary>
        /// Loyalty points rules; ConfigList and ConfigDiscountList are kept in order by the
        /// helpers that change them.
        /// </summary>
        public static PointSystemSettings GlobalPointSystemSettings = new PointSystemSettings();

        public static SmsConfig GlobalSMSConfig = null;

        /// <summary>
        /// Filled from the config store by the Cashlogy driver when it starts.
        /// </summary>
        public static CashlogyConfig GlobalCashlogyConfig = new CashlogyConfig();

        /// <summary>
        /// Raised for each kitchen weight notification received while
        /// KitchenWeightReceiveNotifications is on.
        /// </summary>
        public static event Action<object, KitchenWeightNotification> KitchenWeightNotified;

        public static void KitchenWeightNotify(object sender, KitchenWeightNotification notification)
        {
            KitchenWeightNotified?.Invoke(sender, notification);
        }
    }
}
