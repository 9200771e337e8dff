/*
 * Maps an equipment state between a database row and its two string fields through the
 * ISimpleObject interface, naming the equipmentstates table, its fields and KeyId as the key. Fill
 * copies row values into the fields, and GetValue returns them by name, covering the same names
 * that FieldList lists.
 */
using System;
using System.Data;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// State record with no extra fields. Only KeyId and Description are saved and loaded.
    /// </summary>
    public class EquipmentState : RalnoRa.Data.ISimpleObject
    {
        #region private Fields

        /// <summary>
        /// Both fields start as null, so GetValue returns null for them until Fill or a setter
        /// assigns a value.
        /// </summary>
        private string _keyId;
        private string _description;

        #endregion

        #region Public Properties

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37415)]
        [ColumnWidth(75.0)]
        public string KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37416)]
        [ColumnWidth(200.0)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        #endregion

        #region ISimpleObject

        /// <summary>
        /// These members are explicit interface implementations, so they can be reached only
        /// through an ISimpleObject reference, not through an EquipmentState variable.
        /// </summary>
        string RalnoRa.Data.ISimpleObject.TableName
        {
            get { return @"equipmentstates"; }
        }

        string[] RalnoRa.Data.ISimpleObject.FieldList
        {
            get
            {
                // A new array is built on every read, so a caller that changes it affects no other
                // caller.
                return new string[]
                {
                    @"KeyId",
                    @"Description",
                };
            }
        }
        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[]
        {
            "KeyId",
        };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            if (dr != null)
            {
                // DBNull columns keep their earlier values. With a null row nothing changes at
                // all.
                if ((dr.IsNull("KeyId") == false))
                {
                    // A non-string column value is stored as text, so a numeric 5 becomes "5".
                    _keyId = (dr["KeyId"].ToString());
                }
                if ((dr.IsNull("Description") == false))
                {
                    _description = (dr["Description"].ToString());
                }
            }
        }
        /// <summary>
        /// A null field name throws at ToUpper.
        /// </summary>
        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // Unknown field names return null. Names are upper-cased, so matching ignores case.
            switch (field.ToUpper())
            {
                case @"KEYID":
                    return _keyId;
                case @"DESCRIPTION":
                    return _description;
            }
            return null;
        }

        #endregion
    }
}
