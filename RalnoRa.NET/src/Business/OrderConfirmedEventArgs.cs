/*
 * Carries whether a confirmed order was accepted automatically to event handlers.
 */
using System;

namespace RalnoRa.Business {
    public class OrderConfirmedEventArgs : EventArgs {
        public readonly bool AutoAccept;
        public OrderConfirmedEventArgs(bool autoAccept) {
            AutoAccept = autoAccept;
        }
    }
}
