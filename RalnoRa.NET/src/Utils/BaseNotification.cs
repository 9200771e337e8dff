using Newtonsoft.Json;
using System;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Base notification model for a new notifiaction type. all new notifications classes to be used must implement this!
    /// When implementing this, all parameters are serialized when a message is sent.
    /// Use ignore attribute if you want to avoid network serialization of the parameter. Not recommended, but possible
    /// </summary>
    [Serializable]
    public abstract class BaseNotification : BindableBase
    {
        /// <summary>
        /// Holds the command behind DismissAction. The constructor sets it to call Dismiss.
        /// </summary>
        internal DelegateCommand<CommandParameter> _dismissAction;

        #region properties
        /// <summary>
        /// Internal notification unique id. This serves to find notifications when dismissing up a notification between the terminal
        /// </summary>
        [JsonIgnore]
        public Guid Id { get; set; }

        /// <summary>
        /// Indicates the target for this notification
        /// </summary>
        [JsonIgnore]
        public NotificationTarget Target { get; set; }

        /// <summary>
        /// The target value of the notification. Defaults to local terminal. See notification target for information
        /// </summary>
        [JsonIgnore]
        public int TargetValue { get; set; }

        /// <summary>
        /// Notification creation date. This is done on server and does not necessarily match the client date
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Indicates that notification is alive. This is changed when a notification is dismissed. Please use view refresh to set notification as dismissed and being able to prompt its removal.
        /// </summary>
        [JsonIgnore]
        public Boolean IsAlive { get; set; }

        /// <summary>
        /// Calculated time since notification was created.
        /// This will always be accurate in local terminal, as the notification will be created locally.
        /// TimeSince is used in ordering notifications by received order.
        /// </summary>
        [JsonIgnore]
        public String TimeSinceString
        {
            // Builds a Portuguese label from the nonzero days, hours and minutes. Example: 1 day 0
            // h 5 min gives "1 Dias 5 Minutos ". "Agora" appears only when all three are zero.
            // Date unset gives "Desconhecido".
            get
            {
                if (this.Date > DateTime.MinValue)
                {
                    String str = "";

                    TimeSpan time = DateTime.Now.Subtract(this.Date);

                    if (time.Days > 0)
                    {
                        str += time.Days.ToString() + " Dias ";
                    }

                    if (time.Hours > 0)
                    {
                        str += time.Hours.ToString() + " Horas ";
                    }

                    if (time.Minutes > 0)
                    {
                        str += time.Minutes.ToString() + " Minutos ";
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(str))
                            str += "Agora";
                    }

                    return str;
                }

                return "Desconhecido";
            }
        }

        /// <summary>
        /// Returns the notification dismiss action. This should be passed on to the dismiss button.
        /// As these notifications are in memory only, using command is not necessary
        /// </summary>
        [JsonIgnore]
        public DelegateCommand<CommandParameter> DismissAction
        {
            get { return _dismissAction; }
            internal set { _dismissAction = value; }
        }

        /// <summary>
        /// When notification is persistent, the notification won't be automatically dismissed
        /// and is used for important alerts that require attention from the user.
        /// </summary>
        public virtual Boolean IsPersistent { get; set; }

        /// <summary>
        /// If notification is persistent, priority can be configured.
        /// Higher priority persistent notifications will appear first
        /// </summary>
        public virtual Int32 Priorirty { get; set; }

        /// <summary>
        /// Notification title
        /// </summary>
        public virtual String Title { get; set; }

        /// <summary>
        /// Notification description
        /// </summary>
        public virtual String Description { get; set; }
        #endregion

        /// <summary>
        /// Raised by Dismiss, only after PreviewDismiss allows the dismissal.
        /// </summary>
        internal event EventHandler<NotificationEventArgs> OnDismissNotification;

        /// <summary>
        /// The default target is this terminal (IniFile.Terminal). Date is local time, which
        /// TimeSinceString compares against DateTime.Now.
        /// </summary>
        public BaseNotification()
        {
            //By default, all notifications are for local terminal
            this.Id = Guid.NewGuid();
            this.Target = NotificationTarget.Terminal;
            this.TargetValue = IniFile.Terminal;
            this.IsAlive = true;//Default
            this.Date = DateTime.Now;
            this._dismissAction = new DelegateCommand<CommandParameter>("OnNotificationOnDismissAction", OnDismissAction);
        }

        /// <summary>
        /// Override this method to return false if you don't allow the notification to be dismissed.
        /// </summary>
        /// <returns></returns>
        public virtual Boolean PreviewDismiss()
        {
            return true;
        }

        /// <summary>
        /// Explicitly dismisses a notification by setting isAlive to false
        /// </summary>
        public void Dismiss()
        {
            // When PreviewDismiss returns false, nothing changes and no event fires.
            // NotificationDismissed is not called here.
            if (this.PreviewDismiss())
            {
                this.IsAlive = false;
                // IsAlive has an auto-setter, so the change has to be raised by hand for bindings
                // to see it.
                this.RaisePropertyChanged("IsAlive");

                if (this.OnDismissNotification != null)
                    this.OnDismissNotification(this, new NotificationEventArgs());
            }
        }

        /// <summary>
        /// Method to execute after notification has been dismissed. Usefull for cleanup operations
        /// </summary>
        /// <returns></returns>
        public virtual void NotificationDismissed()
        {
        }

        /// <summary>
        /// Utility method to return the current instance full type, in a string format
        /// </summary>
        /// <returns></returns>
        internal String GetStringType()
        {
            return this.GetType().FullName;
        }

        private void OnDismissAction(CommandParameter obj)
        {
            this.Dismiss();
        }
    }

    [Serializable]
    internal class NotificationEventArgs : EventArgs
    {
    }
}
