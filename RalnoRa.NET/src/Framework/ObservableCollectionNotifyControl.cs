/*
 * Observable collection whose change events can be held back while SupressNotification is true.
 * Changes made in that time are folded into one Reset event, which is raised when suppression is
 * turned off.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace RalnoRa.Framework
{
    public class ObservableCollectionNotifyControl<T> : ObservableCollection<T>
    {
        public ObservableCollectionNotifyControl()
        {
        }

        public ObservableCollectionNotifyControl(List<T> list)
            : base(list)
        {
        }

        public ObservableCollectionNotifyControl(IEnumerable<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Records that at least one change event was swallowed while suppression was on.
        /// </summary>
        private bool _notificationSupressed;

        private bool _supressNotification;
        /// <summary>
        /// Gets or sets a value indicating whether to supress notification. This avoids biden to ui perfo problems
        /// </summary>
        public bool SupressNotification
        {
            get { return _supressNotification; }

            set
            {
                _supressNotification = value;
                // A Reset is raised only if something was swallowed; 100 Adds made while
                // suppressed give one Reset instead of 100 Add events.
                if (!_supressNotification && _notificationSupressed)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    _notificationSupressed = false;
                }
            }
        }

        /// <summary>
        /// The collection changed
        /// </summary>
        public void RaiseCollectionChanged()
        {
            // Calls the base directly, so it raises Reset even while suppression is on and leaves
            // the swallowed flag unchanged.
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// on collection changed
        /// </summary>
        /// <param name="e">arguments</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_supressNotification)
            {
                _notificationSupressed = true;
                return;
            }

            base.OnCollectionChanged(e);
        }
    }
}
