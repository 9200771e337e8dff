using System;
using System.ComponentModel;

namespace RalnoRa.Framework
{
    public enum DetailDescriptorTypes
    {
        Grid = 0,
        Card = 1,
    }

    /// <summary>
    /// A detail panel of a view: the property of the model that feeds it (BindingFieldName) and
    /// its header. Subclasses say how it is shown.
    /// </summary>
    public abstract class DetailDescriptor : INotifyPropertyChanged, ICloneable
    {
        private string _bindingFieldName;
        private string _header;

        protected DetailDescriptor(string bindingFieldName, string header)
        {
            _bindingFieldName = bindingFieldName;
            _header = header;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string BindingFieldName
        {
            get { return _bindingFieldName; }
            set { _bindingFieldName = value; OnPropertyChanged("BindingFieldName"); }
        }

        public string Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged("Header"); }
        }

        public abstract DetailDescriptorTypes DetailDescriptorType { get; }

        public abstract object Clone();

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
