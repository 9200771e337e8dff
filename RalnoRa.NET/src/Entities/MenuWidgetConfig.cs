/*
 * Per-user settings for a menu widget, at present only whether images are shown, kept as JSON
 * through IConfigExtended. The constructor reads SystemSettings.CurrentUser and
 * Language.Translate, so both must be ready before any instance is created, including the
 * temporary one Deserialize builds. SecondaryId is the user id as text, so saved records are told
 * apart by user. Deserialize copies ShowImages, UserId, PermissionType and Description from the
 * parsed instance.
 */
using Newtonsoft.Json;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Entities
{
    public class MenuWidgetConfig : IConfigExtended
    {
        public MenuWidgetConfig()
        {
            _description = Language.Translate(44973);
            _userId = SystemSettings.CurrentUser.Id;
            _permissionType = PermissionTypes.CurrenUser;
        }

        #region Properties
        public bool ShowImages
        {
            get { return _showImages; }
            set { _showImages = value; }
        }

        #endregion

        #region Attributes

        private int _userId;
        private string _description;
        private PermissionTypes _permissionType;
        /// <summary>
        /// Defaults to true, which also applies when stored JSON has no ShowImages field.
        /// </summary>
        private bool _showImages = true;

        #endregion

        #region IConfig Members

        public string Id
        {
            get { return "MenuWidgetConfig"; }
        }

        public int UserId { 
            get { return _userId; } 
            set { _userId = value; } 
        }

        public string Description { 
            get { return _description; }
            set { _description = value; } 
        }

        string IConfig.SecondaryId
        {
            get { return _userId.ToString(); }
        }

        string IConfig.Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);
            }

            return string.Empty;

        }

        /// <summary>
        /// Any exception, including one from the constructor while building the temporary, is
        /// caught and returned as false. On success, all four values overwrite the current ones, so
        /// a missing field takes the temporary's constructor default.
        /// </summary>
        bool IConfig.Deserialize(string objectString)
        {
            MenuWidgetConfig mathGradingConfig = null;

            try
            {
                mathGradingConfig = JsonConvert.DeserializeObject<MenuWidgetConfig>(objectString);

                if (mathGradingConfig != null)
                {
                    ShowImages = mathGradingConfig.ShowImages;
                    UserId = mathGradingConfig.UserId;
                    PermissionType = mathGradingConfig.PermissionType;
                    Description = mathGradingConfig.Description;
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }

        }

        public PermissionTypes PermissionType { 
            get { return _permissionType; }
            set { _permissionType = value; } 
        }
        #endregion
    }
}
