/*
 * Stores the settings of an extra-tables dynamic report: a type name, an extra table id, and two
 * lists of saved column and field names. Clone gives a copy whose lists are independent of the
 * original's lists.
 */
using System.Collections.Generic;

namespace RalnoRa.GC.Reports.Model
{
    public class ExtraTablesDynamicReportConfig
    {
        #region Declarations

        private string _typeName;

        private string _extraTableGuid;

        private List<string> _savedEntityColumns;

        private List<string> _savedExtraTableFields;

        #endregion

        #region Builder

        /// <summary>
        /// Both lists start empty rather than null, though the setters can still put null in them.
        /// </summary>
        public ExtraTablesDynamicReportConfig()
        {
            _savedEntityColumns = new List<string>();
            _savedExtraTableFields = new List<string>();
        }

        #endregion

        #region Atributes

        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        public string ExtraTableGuid
        {
            get { return _extraTableGuid; }
            set { _extraTableGuid = value; }
        }

        public List<string> SavedEntityColumns
        {
            get { return _savedEntityColumns; }
            set { _savedEntityColumns = value; }
        }

        public List<string> SavedExtraTableFields
        {
            get { return _savedExtraTableFields; }
            set { _savedExtraTableFields = value; }
        }

        #endregion

        #region Clone

        public ExtraTablesDynamicReportConfig Clone()
        {
            ExtraTablesDynamicReportConfig clone = (ExtraTablesDynamicReportConfig)MemberwiseClone();

            // MemberwiseClone has already copied the list references, so each non-null list is
            // replaced by a new list with the same items, and a null list stays null in the copy.
            // Adding a name to the clone's SavedEntityColumns then leaves the original's list
            // unchanged.
            if (SavedEntityColumns != null)
            {
                clone.SavedEntityColumns = new List<string>(SavedEntityColumns);
            }

            if (SavedExtraTableFields != null)
            {
                clone.SavedExtraTableFields = new List<string>(SavedExtraTableFields);
            }

            return clone;
        }

        #endregion
    }
}
