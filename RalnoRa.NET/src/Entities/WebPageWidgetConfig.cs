/*
 * Web page widget entry stored as a config record. Through IConfig its Id is the fixed string
 * "WebPageWidgetConfig" while SecondaryId is the widget's own Guid, so each widget is told apart
 * by SecondaryId. The public Guid Id, user id, permission type, description and URL are written by
 * Serialize and copied back by Deserialize, which returns false on a parse failure or a null
 * result.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class WebPageWidgetConfig : IConfigExtended, IConfig
    {
        /// <summary>
        /// Starts as Guid.Empty, which SecondaryId reports until an id is assigned.
        /// </summary>
        private Guid _id = Guid.Empty;

        private int _userId;

        private PermissionTypes _permissionType;

        private string _description;

        private string _url;





        /// <summary>
        /// Class-typed callers see this Guid; callers through IConfig see the fixed string instead,
        /// and JSON output carries the Guid because the explicit member is not a public property.
        /// </summary>
        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public int UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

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

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string URL
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }





        /// <summary>
        /// Computed from _id on every call, so assigning Id changes it immediately.
        /// </summary>
        public string SecondaryId
        {
            get
            {
                return _id.ToString();
            }
        }


        public string Serialize()
        {
            if (this != null) return JsonConvert.SerializeObject(this);
            else return "";
        }

        public bool Deserialize(string objectString)
        {
            WebPageWidgetConfig wspc;

            try
            {
                wspc = JsonConvert.DeserializeObject<WebPageWidgetConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (wspc != null)
            {
                // Copying Id also restores SecondaryId, since that is derived from _id.
                this.Id = wspc.Id;
                this.UserId = wspc.UserId;
                this.PermissionType = wspc.PermissionType;
                this.URL = wspc.URL;
                this.Description = wspc.Description;

                return true;
            }

            return false;
        }


        #region IConfig Members

        /// <summary>
        /// Explicit implementation lets the fixed config type name coexist with the Guid Id without
        /// a name clash.
        /// </summary>
        string IConfig.Id
        {
            get { return "WebPageWidgetConfig"; }
        }

        #endregion
    }
}
