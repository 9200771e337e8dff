/*
 * Holds one equipment brand, a key and a description, and moves it between a DataRow of the
 * "equipmentbrands" table and the data layer through the ISimpleObject members. FieldList,
 * PrimaryKeys and GetValue expose only the key and description, and Fill reads the same two
 * columns back.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(37422)]
    public class EquipmentBrand : RalnoRa.Data.ISimpleObject
    {
        #region private Fields

        private string _keyId;
        private string _description;
        private bool _temporary;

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

        /// <summary>
        /// Temporary is not in FieldList, GetValue or Fill, so its value is never read from or
        /// written to a row.
        /// </summary>
        public bool Temporary
        {
            get { return _temporary; }
            set { _temporary = value; }
        }
        #endregion
        #region UBL ISimpleObject

        string RalnoRa.Data.ISimpleObject.TableName
        {
            get { return @"equipmentbrands"; }
        }

        string[] RalnoRa.Data.ISimpleObject.FieldList
        {
            get
            {
                // A new array is built on each read, so a caller that changes the returned array
                // does not affect later reads.
                return new string[]
                {
                    @"KeyId",
                    @"Description",
                };
            }
        }
        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // Upper-casing the name makes the match ignore case: "keyid" and "KeyId" both return
            // _keyId, and any other name returns null.
            switch (field.ToUpper())
            {
                case @"KEYID":
                    return _keyId;
                case @"DESCRIPTION":
                    return _description;
            }
            return null;
        }
        string[] RalnoRa.Data.ISimpleObject.PrimaryKeys => new string[]
        {
            "KeyId",
        };

        void RalnoRa.Data.ISimpleObject.Fill(DataRow dr)
        {
            if (dr != null)
            {
                // A null column, or a null row, leaves the field as it was, so filling an existing
                // object never clears a value.
                if ((dr.IsNull("KeyId") == false))
                {
                    _keyId = (dr["KeyId"].ToString());
                }
                if ((dr.IsNull("Description") == false))
                {
                    _description = (dr["Description"].ToString());
                }
            }
        }


        #endregion
    }
}
