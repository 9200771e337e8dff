/*
 * Describes one row of a data operation log as shown in a report grid. Attributes choose the
 * captions, widths, cell templates and hidden fields. Two read-only properties derive display text
 * on each read: one resolves the stored type name, and one looks up the user's name in the global
 * employee list.
 */
using System;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    using Utils = RalnoRa.Utils;
    public class DataOperationLogReportData
    {
        [BrowsableFlags(BrowsableFlagTypes.UnSelectable)]
        public int Id { get; set; }

        [DisplayNameLocalized(10427)]
        [DateCellTemplate(true)]
        public DateTime OSDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.UnSelectable)]
        public string DataType { get; set; }

        [DisplayNameLocalized(39871)]
        public string DataTypeHolder
        {
            // DataType is resolved with Type.GetType. That resolves a plain type name only within
            // the calling assembly or the core library, so other types need an assembly-qualified
            // name. An empty, null or unresolved name yields an empty string.
            get
            {
                if (!string.IsNullOrEmpty(DataType))
                {
                    Type t = Type.GetType(DataType);
                    if (t != null)
                        return t.GetClassDisplayName ();
                }
                return string.Empty;
            }
        }

        [EntityType(typeof(UserBE), nameof(UserId), true)]
        [EntityLinkCellTemplate(typeof(UserBE), null)]
        [DisplayNameLocalized(30544)]
        [Utils.ColumnWidth(80d)]
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(UserBE.Id), nameof(UserId))]
        public int UserId { get; set; }

        [EntityType(typeof(UserBE), nameof(UserId), true)]
        [EntityLinkCellTemplate(typeof(UserBE), null)]
        [DisplayNameLocalized(39493)]
        [Utils.ColumnWidth(80d)]
        [SensitiveDataCellTemplate(typeof(UserBE), nameof(UserBE.Name), nameof(UserId))]
        public string UserHolder
        {
            // Searches GlobalVars.GlobalListEmployee on every read, so the shown name follows that
            // list's current contents. A UserId with no match shows an empty string.
            get
            {
                var user = GlobalVars.GlobalListEmployee.FirstOrDefault(x => x.Id == UserId);
                return user != null ? user.Name : "";
            }
        }

        [DisplayNameLocalized(39896)]
        public int Terminal { get; set; }

        [DisplayNameLocalized(10460)]
        [EnumCellTemplate(typeof(DataOperations), false)]
        public DataOperations OperationFlags { get; set; }

        /// <summary>
        /// The link template receives the names of the DataType and ObjectState members along with
        /// KeyId, so changing those property names affects the link.
        /// </summary>
        [DisplayNameLocalized(14181)]
        [EntityLinkCellTemplate("DataType", nameof(ObjectState), false, true)]
        public string KeyId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.UnSelectable)]
        public bool FullOperationLog { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.UnSelectable)]
        public string ObjectState { get; set; }
    }
}
