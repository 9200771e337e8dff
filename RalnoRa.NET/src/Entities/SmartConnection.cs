/*
 * Abstract base for smart connection entities. Subclasses supply type, descriptions, expiry,
 * activity, cloning and comparison, and share the property-change notification defined here.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public abstract class SmartConnection : INotifyPropertyChanged
    {
        private bool _isUpdating;

        public abstract SmartConnectionType Type { get; set; }
        public abstract string CredentialDescription { get; }
        public abstract string CredentialExtraDescription { get; }
        public abstract bool IsExpired { get; set; }
        public abstract bool Active { get; set; }
        public abstract SmartConnection Clone();
        public abstract bool IsEqual(object obj);
        /// <summary>
        /// Returns the runtime type, so each subclass reports itself unless it overrides this.
        /// </summary>
        public virtual Type ModelType { get { return GetType(); } }

        [JsonIgnore]
        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                _isUpdating = value;
                // Not stored in JSON. It notifies on every set, even when the value doesn't
                // change.
                RaisePropertyChanged("IsUpdating");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Public so that subclasses can announce changes to derived properties. Nothing is
            // raised when no handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
