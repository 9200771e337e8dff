/*
 * Plain data objects describing ribbon and menu entries: command buttons with captions, icons,
 * commands and bindings, plus split, check, search, popup, image, custom and separator items, and
 * a gallery group. The finders in MenuGroup and MenuGroups walk lists of these objects and match
 * buttons by Key or CommandID, so only classes derived from MenuButton can be returned by them.
 * Each constructor chains to the fullest overload, which fills the fields, while Enabled and
 * Visible start true through field initializers.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;

namespace RalnoRa.Framework
{
    /// <summary>
    /// Size choice for a button's icon; every MenuButton starts at Default until IconSize is set.
    /// </summary>
    public enum RibbonIconSize
    {
        Default,
        Large,
        Small
    }


    /// <summary>
    /// Command button: Key is what FindButtonByKey compares, CommandID is what
    /// MenuGroups.FindButton compares, and CommandParameter and Parameter are stored alongside
    /// them.
    /// </summary>
    public class MenuButton : MenuItem
    {
        private string _key;
        private string _caption;
        private Uri _icon;
        private Uri _smallIcon;

        private bool _isDynamic;

        private string _parameter;
        private string _commandId;
        private CommandParameter _commandParameter;
        private string _hint;
        private BindingOperation _visibleBinding;
        private bool _showEditViewDirectly;
        private RibbonIconSize _iconSize;

        /// <summary>
        /// Key-only form: caption and command id become empty strings, not null, and the command
        /// parameter is null.
        /// </summary>
        public MenuButton(string Key) : this(Key, "", "", null) { }
        public MenuButton(string Key, string caption, string commandID) : this(Key, caption, commandID, null) { }

        public MenuButton(string key, string caption, string commandId, CommandParameter commandParameter)
            : base()
        {
            _key = key;
            _caption = caption;
            _commandId = commandId;
            _commandParameter = commandParameter;
            _iconSize = RibbonIconSize.Default;
        }

        public string Key { get => _key; set => _key = value; }
        public string Caption { get => _caption; set => _caption = value; }
        public Uri Icon { get => _icon; set => _icon = value; }
        public Uri SmallIcon { get => _smallIcon; set => _smallIcon = value; }
        public bool Enabled { get => _enabled; set => _enabled = value; }
        public bool Visible { get => _visible; set => _visible = value; }
        public string Parameter { get => _parameter; set => _parameter = value; }
        public string CommandID { get => _commandId; set => _commandId = value; }
        public CommandParameter CommandParameter { get => _commandParameter; set => _commandParameter = value; }
        public string Hint { get => _hint; set => _hint = value; }
        /// <summary>
        /// Auto-property with no backing field, so no constructor sets it and it starts null, like
        /// VisibleBinding.
        /// </summary>
        public BindingOperation CaptionBinding { get; set; }
        public BindingOperation VisibleBinding { get => _visibleBinding; set => _visibleBinding = value; }
        public bool IsDynamic { get => _isDynamic; set => _isDynamic = value; }
        public bool ShowEditViewDirectly { get => _showEditViewDirectly; set => _showEditViewDirectly = value; }

        /// <summary>
        /// Field initializers run before any constructor body, so every MenuButton starts enabled
        /// and visible, whichever overload built it.
        /// </summary>
        private bool _enabled = true;
        private bool _visible = true;
        public RibbonIconSize IconSize { get => _iconSize; set => _iconSize = value; }
    }

    /// <summary>
    /// Button that also holds child items; the finders look inside Items for nested buttons, and
    /// MenuGroups.FindButton matches the split button's own CommandID only when HaveMainButton is
    /// true.
    /// </summary>
    public class SplitMenuButton : MenuButton
    {

        private List<MenuItem> _items;
        public List<MenuItem> Items { get => _items; set => _items = value; }

        /// <summary>
        /// The shorter forms pass an empty command id and a null command parameter.
        /// </summary>
        public SplitMenuButton(string key, string caption)
            : this(key, caption, "", null)
        { }
        public SplitMenuButton(string key, string caption, string commandID)
            : this(key, caption, commandID, null)
        { }
        public SplitMenuButton(string key, string caption, string commandID, CommandParameter commandParameter)
            : base(key, caption, commandID, commandParameter)
        {
            // Items is created here because the finders index into it directly, without checking
            // for null.
            _items = new List<MenuItem>();
        }

        /// <summary>
        /// When false, MenuGroups.FindButton ignores this button's own CommandID and only checks
        /// its children; FindButtonByKey compares the Key either way.
        /// </summary>
        public bool HaveMainButton { get; set; }
    }

    /// <summary>
    /// Checkable entry whose state comes from the IsChecked binding. It derives from MenuItem
    /// rather than MenuButton, so no FindButton or FindButtonByKey method in the menu groups
    /// returns it.
    /// </summary>
    public class CheckMenuButton : MenuItem
    {
        private string _key;
        private string _caption;
        private Uri _icon;
        private Uri _smallIcon;

        private string _parameter;
        private string _commandId;
        private CommandParameter _commandParameter;
        private string _hint;
        private BindingOperation _isChecked;
        private BindingOperation _visibleBinding;

        /// <summary>
        /// IsChecked is required by every constructor; here caption and command id default to empty
        /// strings.
        /// </summary>
        public CheckMenuButton(string Key, BindingOperation IsChecked) : this(Key, "", "", null, IsChecked) { }
        public CheckMenuButton(string Key, string caption, string commandID, BindingOperation IsChecked) : this(Key, caption, commandID, null, IsChecked) { }

        public CheckMenuButton(string key, string caption, string commandId, CommandParameter commandParameter, BindingOperation IsChecked)
            : base()
        {
            _key = key;
            _caption = caption;
            _commandId = commandId;
            _commandParameter = commandParameter;
            _isChecked = IsChecked;
        }

        public string Key { get => _key; set => _key = value; }
        public string Caption { get => _caption; set => _caption = value; }
        public Uri Icon { get => _icon; set => _icon = value; }
        public Uri SmallIcon { get => _smallIcon; set => _smallIcon = value; }
        public bool Enabled { get => _enabled; set => _enabled = value; }
        public bool Visible { get => _visible; set => _visible = value; }
        public string Parameter { get => _parameter; set => _parameter = value; }
        public string CommandID { get => _commandId; set => _commandId = value; }
        public CommandParameter CommandParameter { get => _commandParameter; set => _commandParameter = value; }
        public string Hint { get => _hint; set => _hint = value; }
        public BindingOperation IsChecked { get => _isChecked; set => _isChecked = value; }
        public BindingOperation VisibleBinding { get => _visibleBinding; set => _visibleBinding = value; }

        /// <summary>
        /// Set before the constructor body runs, so each check button starts enabled and visible.
        /// </summary>
        private bool _enabled = true;
        private bool _visible = true;
    }

    /// <summary>
    /// Button with an edit box: EditValue is the bound value, EditWidth its width, and Mask with
    /// MaskType describe the input format.
    /// </summary>
    public class SearchMenuButton : MenuButton
    {
        private BindingOperation _editValue;
        /// <summary>
        /// 150 is kept whenever a constructor receives an editWidth of zero or less.
        /// </summary>
        private double _editWidth = 150d;
        private string _mask = string.Empty;
        private TextMaskTypes _maskType;

        /// <summary>
        /// Key-only form leaves the width at 150, the mask empty and EditValue null.
        /// </summary>
        public SearchMenuButton(string key) : base(key) { }
        /// <summary>
        /// Chains to the mask-less overload first, so width, edit value and hint are set there and
        /// only the two mask fields are added here.
        /// </summary>
        public SearchMenuButton(string key, string caption, string commandId, CommandParameter commandParameter, double editWidth, BindingOperation editValue, string mask, TextMaskTypes maskType, string hint = null) : this(key, caption, commandId, commandParameter, editWidth, editValue, hint)
        {
            _mask = mask;
            _maskType = maskType;
        }
        public SearchMenuButton(string key, string caption, string commandId, CommandParameter commandParameter, double editWidth, BindingOperation editValue, string hint = null) : base(key, caption, commandId, commandParameter)
        {
            _editValue = editValue;
            // Example: an editWidth of 0 or -10 keeps 150, while 200 sets 200.
            if (editWidth > 0)
                _editWidth = editWidth;
            // Set through the property after the base constructor, which takes no hint.
            Hint = hint;
        }

        public BindingOperation EditValue { get => _editValue; set => _editValue = value; }
        public double EditWidth { get => _editWidth; set => _editWidth = value; }
        public string Mask { get => _mask; set => _mask = value; }
        public TextMaskTypes MaskType { get => _maskType; set => _maskType = value; }
    }

    /// <summary>
    /// Button with an entity search box described by SearchBoxParameters; the key is also passed as
    /// the command id, so CommandID equals Key unless changed later.
    /// </summary>
    public class SearchEntityMenuButton : MenuButton
    {
        private SearchBoxParameters _searchBoxParameters;
        private double _editWidth = 150d;

        public SearchEntityMenuButton(string key, string caption, double editWidth, SearchBoxParameters searchBoxParameters, string hint = null) : base(key, caption, key)
        {
            _searchBoxParameters = searchBoxParameters;
            // Non-positive widths keep the 150 default, as in SearchMenuButton.
            if (editWidth > 0)
                _editWidth = editWidth;
            Hint = hint;
        }

        public SearchBoxParameters SearchBoxParameters { get => _searchBoxParameters; set => _searchBoxParameters = value; }
        public double EditWidth { get => _editWidth; set => _editWidth = value; }
    }

    /// <summary>
    /// Button with custom content named by ContentType and an edit value paired with
    /// EditValueValidate, a function from the value to a string.
    /// </summary>
    public class CustomPopupMenuButton : MenuButton
    {
        private Func<object, string> _editValueValidate;
        private string _contentType;
        private BindingOperation _editValue;
        private double _editWidth = 150d;
        private string _mask = string.Empty;
        private TextMaskTypes _maskType;

        /// <summary>
        /// Only key and validator are set here; the mask stays empty, the width 150, and content
        /// type and edit value null.
        /// </summary>
        public CustomPopupMenuButton(string key, Func<object, string> editValueValidate) : base(key)
        {
            _editValueValidate = editValueValidate;
        }
        /// <summary>
        /// Caption is passed as default, so it is null rather than the empty string of the short
        /// MenuButton constructors; the icon is looked up from its name through
        /// Resources.ResourceManager.GetImage.
        /// </summary>
        public CustomPopupMenuButton(string key, string contentType, string icon, string commandId, CommandParameter commandParameter, BindingOperation editValue, Func<object, string> editValueValidate = null, string mask = null, TextMaskTypes maskType = TextMaskTypes.None, double editWidth = 0d, string hint = null) : base(key, default, commandId, commandParameter)
        {
            _contentType = contentType;
            _editValue = editValue;
            _editValueValidate = editValueValidate;
            Icon = Resources.ResourceManager.GetImage(icon);

            // Assigned unconditionally, so when the mask argument is omitted Mask becomes null
            // here, not the empty string from the field initializer.
            _mask = mask;
            _maskType = maskType;
            if (editWidth > 0)
                _editWidth = editWidth;
            Hint = hint;
        }

        public string ContentType { get => _contentType; set => _contentType = value; }
        public BindingOperation EditValue { get => _editValue; set => _editValue = value; }
        /// <summary>
        /// Read-only: the validator can only be supplied through a constructor.
        /// </summary>
        public Func<object, string> EditValueValidate => _editValueValidate;
        public double EditWidth { get => _editWidth; set => _editWidth = value; }
        public string Mask { get => _mask; set => _mask = value; }
        public TextMaskTypes MaskType { get => _maskType; set => _maskType = value; }
    }

    /// <summary>
    /// Entry that holds only an image; Icon is fixed at construction and has no setter.
    /// </summary>
    public class ImageMenu : MenuItem
    {
        private Uri _icon;

        public ImageMenu(Uri icon) : base()
        {
            _icon = icon;
        }

        public Uri Icon { get => _icon; }
    }

    /// <summary>
    /// Entry pairing an Identifier with a ViewModelBase supplied as DataContext.
    /// </summary>
    public class CustomMenuItem : MenuItem
    {
        private ViewModelBase _dataContext;
        private string _identifier;

        public ViewModelBase DataContext { get => _dataContext; set => _dataContext = value; }
        public string Identifier { get => _identifier; set => _identifier = value; }

        public CustomMenuItem(string identifier, ViewModelBase dataContext) : base()
        {
            _identifier = identifier;
            _dataContext = dataContext;
        }
    }

    /// <summary>
    /// Gallery variant of MenuGroup; item selection, item captions and item descriptions all start
    /// enabled, and ColCount starts at 0 because it has no initializer.
    /// </summary>
    public class GalleryMenuGroup : MenuGroup
    {
        private string _selectedItem;
        private int _colCount;
        private bool _allowItemSelection = true;
        private bool _isItemCaptionVisible = true;
        private bool _isItemDescriptionVisible = true;

        /// <summary>
        /// The default selectedItem is an empty string, not null.
        /// </summary>
        public GalleryMenuGroup(string selectedItem = "") : base()
        {
            _selectedItem = selectedItem;
        }

        public string SelectedItem { get => _selectedItem; set => _selectedItem = value; }
        public int ColCount { get => _colCount; set => _colCount = value; }
        public bool AllowItemSelection { get => _allowItemSelection; set => _allowItemSelection = value; }
        public bool IsItemCaptionVisible { get => _isItemCaptionVisible; set => _isItemCaptionVisible = value; }
        public bool IsItemDescriptionVisible { get => _isItemDescriptionVisible; set => _isItemDescriptionVisible = value; }
    }

    /// <summary>
    /// Separator entry carrying nothing but the inherited Id.
    /// </summary>
    public class MenuItemSeparator : MenuItem
    {
        public MenuItemSeparator() : base()
        { }
    }
}
