using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    /// <summary>
    /// One entry of a data request form (MessageDispatcher.RequestData, task settings): a caption
    /// and how it is laid out. The host draws the form and writes the answers back into the items.
    /// </summary>
    public abstract class BaseRequestItem
    {
        private Guid _id = Guid.NewGuid();
        private bool _allowEdit = true;

        protected BaseRequestItem(string caption)
        {
            Caption = caption;
            ItemSize = DataRequestItemHeight.Normal;
        }

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Caption { get; set; }

        public LabelPosition CaptionPosition { get; set; }

        public DataRequestItemHeight ItemSize { get; set; }

        public ItemTemplate Template { get; set; }

        public bool AllowEdit
        {
            get { return _allowEdit; }
            set { _allowEdit = value; }
        }

        /// <summary>
        /// The form may only close once this item has an answer.
        /// </summary>
        public bool IsRequired { get; set; }
    }

    /// <summary>
    /// A value of type T the user fills in (text, check box, number...).
    /// </summary>
    public class RequestItem<T> : BaseRequestItem
    {
        public RequestItem(string caption, T value) : base(caption)
        {
            Value = value;
        }

        public T Value { get; set; }

        /// <summary>
        /// The value is shown but cannot be changed: the other side of AllowEdit.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !AllowEdit; }
            set { AllowEdit = !value; }
        }
    }

    /// <summary>
    /// A value picked from a list of options, shown by their DisplayMember property.
    /// </summary>
    public class RequestItemOptions<T> : RequestItem<T>
    {
        public RequestItemOptions(string caption, T value, IEnumerable<T> options, string displayMember, string valueMember)
            : base(caption, value)
        {
            Options = options == null ? new List<T>() : options.ToList();
            DisplayMember = displayMember;
            ValueMember = valueMember;
        }

        public List<T> Options { get; private set; }

        public string DisplayMember { get; private set; }

        public string ValueMember { get; private set; }
    }

    /// <summary>
    /// A titled group of items; with AllowGroupActivation the user can switch the whole group on
    /// or off (IsActive).
    /// </summary>
    public class RequestItemGroup : BaseRequestItem
    {
        private List<BaseRequestItem> _content = new List<BaseRequestItem>();
        private bool _isActive = true;

        public RequestItemGroup(string caption) : base(caption)
        {
        }

        public List<BaseRequestItem> Content
        {
            get { return _content; }
            set { _content = value ?? new List<BaseRequestItem>(); }
        }

        public bool AllowGroupActivation { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        public ItemGroupOrientation Orientation { get; set; }
    }

    /// <summary>
    /// Checks the answers before the form closes; the form stays open while it returns false.
    /// </summary>
    public class RequestItemValidator : BaseRequestItem
    {
        private readonly Func<IList<BaseRequestItem>, bool> _validate;

        public RequestItemValidator(Func<IList<BaseRequestItem>, bool> validate) : base(null)
        {
            _validate = validate;
        }

        public bool Validate(IList<BaseRequestItem> items)
        {
            return _validate == null || _validate(items);
        }
    }
}
