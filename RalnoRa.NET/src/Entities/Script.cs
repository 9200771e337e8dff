/*
 * Represents a user script kept as a config entry: a Guid identity, a name, a description, the
 * script text, a permission, an owner id and a ribbon flag. Serialize writes the object to JSON
 * with Newtonsoft. Deserialize parses JSON into a temporary Script and copies seven values into
 * this instance. MenuGuid derives a short token from the Guid.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using RalnoRa.Utils;
using RalnoRa.Entities;

namespace RalnoRa.Entities
{
    [UniqueKeyId(new string[] { "Id" }, null)]
    public class Script : IConfigExtended
    {
        // Each new instance gets a fresh Guid. Deserialize then overwrites it with the stored one.
        private Guid _id = Guid.NewGuid();
        // New scripts are added to the ribbon unless the stored JSON says otherwise.
        private bool _addToRibbon = true;
        

        public Script()
        { }

        [Browsable(false)]
        [EntityModelIgnore]
        public Guid Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [ColumnWidth(200)]
        [DisplayNameLocalized(31675)]
        [EntityModelIgnore]
        public String Name { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists)]
        [ColumnWidth(400)]
        [DisplayNameLocalized(31676)]
        public String Description { get; set; }

        [Browsable(false)]
        public String ScriptData { get; set; }

        // The explicit IConfig.Id returns the same constant for every script, so the SecondaryId
        // Guid text is what tells scripts apart. JSON still carries the public Guid Id.
        [Browsable(false)]
        string IConfig.Id => "Script";

        [Browsable(false)]
        public string SecondaryId
        {
            get { return this._id.ToString(); }
        }

        public String Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        // Any exception is logged and turns into false. JSON text "null" makes DeserializeObject
        // return null, and reading o.Id then throws, which lands in the catch and also returns
        // false.
        public bool Deserialize(String objectString)
        {
            try
            {
                Script o = JsonConvert.DeserializeObject<Script>(objectString);

                this._id = o.Id;
                this.Name = o.Name;
                this.Description = o.Description;
                this.ScriptData = o.ScriptData;
                this.PermissionType = o.PermissionType;
                this.UserId = o.UserId;
                this.AddToRibbon = o.AddToRibbon;

                return true;
            }
            catch (Exception e)
            {
                RalnoRa.Utils.Log.Write(e);
                return false;
            }
        }

        [Browsable(false)]
        public RalnoRa.Utils.PermissionTypes PermissionType { get; set; }

        [Browsable(false)]
        public int UserId { get; set; }

        [Browsable(false)]
        public bool AddToRibbon
        {
            get { return this._addToRibbon; }
            set { this._addToRibbon = value; }
        }

        [Browsable(false)]
        [JsonIgnore]
        public string MenuGuid
        {
            get
            {
                // A Guid's 16 bytes encode to 24 Base64 characters ending in "==", which the trim
                // cuts to 22. Every '/' becomes "separator" and every '+' becomes "plus", so the
                // token holds only letters and digits.
                return System.Convert.ToBase64String(this._id.ToByteArray()).Trim('=').Replace("/","separator").Replace("+", "plus");
            }
        }
    }
}
