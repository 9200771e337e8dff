using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Filter rule for the subsystems
    /// </summary>
    public class FilterRule : IConfig
    {        
        # region Constructor
        /// <summary>
        /// The parameterless constructor is used by Json.NET during deserialization.
        /// </summary>
        public FilterRule()
        {
        }
        # endregion

        # region Public Properties
        /// <summary>
        /// Id for the filter rule. No note used but always there.
        /// </summary>
        public Guid Id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// Entity type for the rule. Has the type to filter.
        /// </summary>
        public Type EntityType { get { return _entityType; } set { _entityType = value; } }

        /// <summary>
        /// String with fiter. Is the part appended to the Where.
        /// </summary>
        public string Filter { get { return _filter; } set { _filter = value; } }

        /// <summary>
        /// Description to show on the Utilities form.
        /// </summary>
        public string Description { get { return _description; } set { _description = value; } }

        /// <summary>
        /// Message to show if some problem appears.
        /// </summary>
        public string Message { get { return _message; } set { _message = value; } }

        /// <summary>
        /// Type of document for the rule. 0 = Sales
        /// </summary>
        public EDocumentType EDocumentType { get { return _eDocumentType; } set { _eDocumentType = value; } }

        /// <summary>
        /// Document types related to this rule.
        /// </summary>
        public List<int> DocumentTypeIds { get { return _documentTypeIds; } set { _documentTypeIds = value; } }


        # endregion

        #region Members

        private Guid _id;
        private Type _entityType;
        private string _filter;
        private string _description;
        private string _message;
        private EDocumentType _eDocumentType;
        private List<int> _documentTypeIds;

        #endregion

        #region Public Methods

        /// <summary>
        /// Clone object
        /// </summary>
        public FilterRule Clone()
        {
            // DocumentTypeIds is copied into a new list so changing the clone's ids does not
            // affect the original. A null list becomes an empty one.
            FilterRule retFilterRule = (FilterRule)MemberwiseClone();
            retFilterRule.DocumentTypeIds = new List<int>();
            if(DocumentTypeIds != null && DocumentTypeIds.Count > 0)
            {
                foreach(int id in DocumentTypeIds)
                {
                    retFilterRule.DocumentTypeIds.Add(id);
                }
            }
            return retFilterRule;
        }
        #endregion

        #region IConfig Implemenation
        /// <summary>
        /// The configuration key is derived from the document type, so rules are grouped per type.
        /// Example: type 0 gives "FilterRule_0". This is separate from the public Guid Id.
        /// </summary>
        string IConfig.Id => "FilterRule_" + ((int)_eDocumentType).ToString();

        /// <summary>
        /// Id for framework use.
        /// </summary>
        public string SecondaryId => _id.ToString();

        /// <summary>
        /// Serialize object.
        /// </summary>
        /// <returns></returns>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Deserialize a object.
        /// </summary>
        /// <param name="objectString">Object serialized.</param>
        /// <returns>True if all ok.</returns>
        public bool Deserialize(string objectString)
        {
            // Unlike the other configs, invalid JSON throws here instead of returning false.
            FilterRule o = JsonConvert.DeserializeObject<FilterRule>(objectString);
            if (o != null)
            {
                this.Id = o.Id;
                this.EntityType = o.EntityType;
                this.Description = o.Description;
                this.Filter = o.Filter;
                this.Message = o.Message;
                this.EDocumentType = o.EDocumentType;
                // The deserialized list is taken by reference, not copied.
                this.DocumentTypeIds = o.DocumentTypeIds;
                return true;
            }
            return false;
        }
        #endregion
    }
}
