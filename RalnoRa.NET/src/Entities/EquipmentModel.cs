/*
 * Holds one equipment model, with its key, description and the key of its brand, and moves it
 * between a DataRow of the "equipmentmodels" table and the data layer through ISimpleObject.
 * BrandHolder turns the brand key into that brand's description by looking it up in
 * GlobalVars.GlobalDictionaryEquipmentBrand, so the value it shows depends on what that shared
 * dictionary holds at the time it is read. IsNew is true for an object built with the constructor
 * and becomes false once Fill receives a non-null row. Clone gives a field-by-field copy.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [ClassTranslation(37428)]
    public class EquipmentModel : RalnoRa.Data.ISimpleObject
    {
        public EquipmentModel() : base()
        {
            _isNew = true;
        }

        #region private Fields

        /// <summary>
        /// The initializer value false is overwritten by the constructor, so every new instance
        /// reports IsNew as true until Fill runs with a row.
        /// </summary>
        private bool _isNew = false;
        private string _keyId;
        private string _description;
        private string _brandKeyId;
        private bool _temporary;

        #endregion

        #region Public Properties


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports | BrowsableFlagTypes.InEditViews)]
        [DisplayNameLocalized(37415)]
        [ColumnWidth(29.0)]
        public string KeyId
        {
            get { return _keyId; }
            set { _keyId = value; }
        }


        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports | BrowsableFlagTypes.InEditViews)]
        [DisplayNameLocalized(37416)]
        [ColumnWidth(75.0)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }


        /// <summary>
        /// The raw brand key is kept out of lists; lists show BrandHolder, the brand's description,
        /// instead.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string BrandKeyId
        {
            get { return _brandKeyId; }
            set { _brandKeyId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(37736)]
        public string BrandHolder
        {
            get
            {
                // A null or empty key, or a key absent from the dictionary, gives an empty string
                // rather than null; for example, "B1" with no "B1" entry shows as blank.
                if (!string.IsNullOrEmpty(_brandKeyId))
                {
                    if (GlobalVars.GlobalDictionaryEquipmentBrand.ContainsKey(_brandKeyId))
                        return GlobalVars.GlobalDictionaryEquipmentBrand[_brandKeyId].Description;
                }
                return string.Empty;
            }
        }

        [Browsable(false)]
        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; }
        }

        public EquipmentModel Clone()
        {
            // All fields are strings and bools, so the copy shares the same string instances and
            // carries its own copies of IsNew and Temporary.
            return (EquipmentModel)MemberwiseClone();
        }

        /// <summary>
        /// Temporary is not part of FieldList, GetValue or Fill, so it exists only in memory.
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
            get { return @"equipmentmodels"; }
        }

        string[] RalnoRa.Data.ISimpleObject.FieldList
        {
            get
            {
                return new string[]
                {
                    @"KeyId",
                    @"Description",
                    @"BrandKeyId",
                };
            }
        }
        object RalnoRa.Data.ISimpleObject.GetValue(string field)
        {
            // Matching ignores case; unknown names, including "Temporary" and "IsNew", return
            // null.
            switch (field.ToUpper())
            {
                case @"KEYID":
                    return _keyId;
                case @"DESCRIPTION":
                    return _description;
                case @"BRANDKEYID":
                    return _brandKeyId;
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
                if ((dr.IsNull("KeyId") == false))
                {
                    _keyId = (dr["KeyId"].ToString());
                }
                if ((dr.IsNull("Description") == false))
                {
                    _description = (dr["Description"].ToString());
                }
                if ((dr.IsNull("BrandKeyId") == false))
                {
                    _brandKeyId = (dr["BrandKeyId"].ToString());
                }
                // IsNew is cleared whenever the row is non-null, even if every column in it was
                // null.
                _isNew = false;
            }
        }


        #endregion

    }
}
