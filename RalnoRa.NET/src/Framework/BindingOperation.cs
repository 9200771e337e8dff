using System;
using System.ComponentModel;
using System.Reflection;

namespace RalnoRa.Framework
{
    /// <summary>
    /// A binding of a menu item's value (caption, visibility, checked state, edit value) to a
    /// property of a source object, by property path ("Item.Description"). The view host applies
    /// it; GetValue/SetValue read and write the source through the path.
    /// </summary>
    public class BindingOperation
    {
        public BindingOperation(object source, string path, ModeOfBinding mode = ModeOfBinding.Default)
        {
            Source = source;
            Path = path;
            Mode = mode;
        }

        public object Source { get; private set; }

        public string Path { get; private set; }

        public ModeOfBinding Mode { get; private set; }

        /// <summary>
        /// The value at the end of the path; null when the source or a step of the path is null
        /// or missing.
        /// </summary>
        public object GetValue()
        {
            object current = Source;
            foreach (string name in (Path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (current == null)
                {
                    return null;
                }
                PropertyInfo prop = current.GetType().GetProperty(name);
                if (prop == null)
                {
                    return null;
                }
                current = prop.GetValue(current, null);
            }
            return current;
        }

        /// <summary>
        /// Writes the value back (TwoWay and OneWayToSource bindings); returns false when the
        /// mode does not write back or the path does not end at a writable property.
        /// </summary>
        public bool SetValue(object value)
        {
            if (Mode != ModeOfBinding.TwoWay && Mode != ModeOfBinding.OneWayToSource && Mode != ModeOfBinding.Default)
            {
                return false;
            }

            string[] names = (Path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 0)
            {
                return false;
            }

            object target = Source;
            for (int i = 0; i < names.Length - 1 && target != null; i++)
            {
                PropertyInfo step = target.GetType().GetProperty(names[i]);
                target = step == null ? null : step.GetValue(target, null);
            }
            if (target == null)
            {
                return false;
            }

            PropertyInfo prop = target.GetType().GetProperty(names[names.Length - 1]);
            if (prop == null || !prop.CanWrite)
            {
                return false;
            }
            prop.SetValue(target, value, null);
            return true;
        }

        /// <summary>
        /// Calls back whenever the source raises PropertyChanged for the first property of the
        /// path (the source must implement INotifyPropertyChanged).
        /// </summary>
        public void Subscribe(Action<object> onValueChanged)
        {
            var notifying = Source as INotifyPropertyChanged;
            if (notifying == null || onValueChanged == null || Mode == ModeOfBinding.OneTime)
            {
                return;
            }
            string first = (Path ?? string.Empty).Split('.')[0];
            notifying.PropertyChanged += (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == first)
                {
                    onValueChanged(GetValue());
                }
            };
        }
    }
}
