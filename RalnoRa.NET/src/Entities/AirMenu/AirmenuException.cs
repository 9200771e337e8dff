/*
 * Defines an AirMenu exception type and a notification-service subtype, both carrying only a
 * message.
 */
using System;

namespace RalnoRa.Entities.AirMenu
{
    public class AirMenuException : Exception
    {
        public AirMenuException(string description) : base(description) { }

        /// <summary>
        /// The subtype is nested, so callers name it as
        /// AirMenuException.AirMenuNotificationServiceException.
        /// </summary>
        public class AirMenuNotificationServiceException : AirMenuException
        {
            public AirMenuNotificationServiceException(string description):base(description) { }
        }
    }
}
