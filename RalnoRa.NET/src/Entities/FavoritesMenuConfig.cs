using System;
using System.Linq;
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Configuration for favorite menu buttons
    /// </summary>
    public class FavoritesMenuConfig : IConfig, IConfigExtended
    {
        #region Private Fields

        private int _userId;
        private string _description;
        private PermissionTypes _permissionType;
        private Dictionary<string,FavoriteMenu> _buttons;

        #endregion

        # region Constructor
        /// <summary>
        /// Constructor for the configuration
        /// </summary>
        public FavoritesMenuConfig()
        {
            // Reads the current user during construction, so SystemSettings.CurrentUser must be
            // set before this constructor runs, including during JSON deserialization.
            _userId = SystemSettings.CurrentUser.Id;
            // PermissionTypes.CurrenUser is the enum member's actual spelling.
            _permissionType = PermissionTypes.CurrenUser;
            _buttons = new Dictionary<string, FavoriteMenu>();
        }
        # endregion

        #region Public Properties

        /// <summary>
        /// Key of the configuration
        /// </summary>
        public string Id => "FavoritesMenuConfig";

        /// <summary>
        /// Identification number of the current system user.
        /// </summary>
        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        /// <summary>
        /// Set or get the description of the filter.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// String used in addition to the Id as key to the queue
        /// </summary>
        public string SecondaryId => _userId.ToString();


        /// <summary>
        /// type of the permission (CurrentUser, AllUsers)
        /// </summary>
        public PermissionTypes PermissionType
        {
            get
            {
                return _permissionType;
            }
            set
            {
                _permissionType = value;
            }
        }

        /// <summary>
        /// Buttons to show on the favorites menu container, given a certain user
        /// </summary>
        public Dictionary<string, FavoriteMenu> Buttons
        {
            get
            {
                return _buttons;
            }
            set
            {
                _buttons = value;
            }
        }

        /// <summary>
        /// Biggest order in the buttons collection
        /// </summary>
        public int MaxOrder
        {
            get
            {
                // Returns 0 when there are no buttons, so MaxOrder + 1 yields 1 for the first
                // button. Throws if Buttons was set to null.
                return (_buttons.Count > 0) ? _buttons.Max(x => x.Value.Order) : 0;
            }
        }
        #endregion

        #region Serialize / Deserialize

        /// <summary>
        /// Serialize the configuration
        /// </summary>
        /// <returns>String with configuration</returns>
        public string Serialize()
        {
            if (this != null)
                return JsonConvert.SerializeObject(this);
            else
                return string.Empty;
        }

        /// <summary>
        /// deserialize the configuration
        /// </summary>
        /// <param name="objectString">String with the info to deserialize</param>
        /// <returns>True if all ok</returns>
        public bool Deserialize(string objectString)
        {
            FavoritesMenuConfig filterConfig = null;
            try { filterConfig = JsonConvert.DeserializeObject<FavoritesMenuConfig>(objectString); }
            catch (Exception) { }

            if (filterConfig != null)
            {
                // Description is not copied from the loaded data.
                this.UserId = filterConfig.UserId;
                this.PermissionType = filterConfig.PermissionType;
                // The loaded dictionary is taken as-is. If the JSON holds "Buttons": null, Buttons
                // becomes null and MaxOrder then throws.
                this.Buttons = filterConfig.Buttons;
                return true;
            }
            else
                return false;
        }
        #endregion
    }

    /// <summary>
    /// With only a parameterised constructor, Json.NET binds the "key" JSON value to the
    /// constructor argument when deserializing.
    /// </summary>
    public class FavoriteMenu
    {
        private int _order;
        private string _key;
        private string _caption;

        public FavoriteMenu(string key)
        {
            _key = key;
        }
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }
    }
}
