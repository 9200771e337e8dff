/*
 * Holds one equipment type, with its key, description and default lists of accessories and
 * intervention tasks, stored in the "EquipmentTypes" table with each list held as JSON text in its
 * own column. Here the ISimpleObject members are public, and FieldList and PrimaryKeys are built
 * once on first read and then reused. GetValue writes accessories as a JSON array of their
 * descriptions and tasks as full JSON objects. Fill reverses this: it converts each accessory
 * string with a cast to Accessory and rebuilds the tasks by matching their stored keys against
 * every task returned by SimpleObjectProvider<InterventionTask>.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalnoRa.Utils;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using RalnoRa.Data;
using System.Linq;


namespace RalnoRa.Entities
{
    [ClassTranslation(37517)]
    public class EquipmentType : RalnoRa.Data.ISimpleObject
    {
        #region private Fields

        private string _keyId;
        private string _description;
        /// <summary>
        /// Both collections start empty rather than null, so GetValue can serialize them before any
        /// Fill has run.
        /// </summary>
        ObservableCollection<Accessory> _defaultAccessories = new ObservableCollection<Accessory>();
        private ObservableCollection<InterventionTask> _defaulttasks = new ObservableCollection<InterventionTask>();
        private string[] _fields;
        private string[] _primaryKeys;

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

        public ObservableCollection<Accessory> DefaultAccessories
        {
            get { return _defaultAccessories; }
            set { _defaultAccessories = value; }
        }

        public ObservableCollection<InterventionTask> DefaultTasks
        {
            get { return _defaulttasks; }
            set { _defaulttasks = value; }
        }

        #endregion

        #region UBL ISimpleObject

        public string TableName
        {
            get { return @"EquipmentTypes"; }
        }

        public string[] FieldList
        {
            get
            {
                // The cached array is shared between reads, so a caller that changes it changes
                // what every later read returns.
                if (_fields == null)
                {
                    _fields = new string[]
                    {
                        @"KeyId",
                        @"Description",
                @"DefaultAccessories",
                        "DefaultTasks"
                    };
                }
                return _fields;
            }
        }
        public string[] PrimaryKeys
        {
            get
            {
                if (_primaryKeys == null)
                {
                    _primaryKeys = new string[]
                    {
                        "KeyId",
                    };
                }
                return _primaryKeys;
            }
        }

        public void Fill(DataRow dr)
        {
            if ((dr.IsNull("KeyId") == false))
            {
                _keyId = (dr["KeyId"].ToString());
            }
            if ((dr.IsNull("Description") == false))
            {
                _description = (dr["Description"].ToString());
            }
            if ((dr.IsNull("DefaultAccessories") == false))
            {
                // The column is read as a JSON array of strings; for example, ["Cable","Bag"]
                // yields two accessories through the cast. A JSON null or an empty array leaves
                // the existing collection unchanged.
                var values = JsonConvert.DeserializeObject<IEnumerable<string>>(dr["DefaultAccessories"].ToString());
                if (values != null && values.Count() > 0)
                    _defaultAccessories = new ObservableCollection<Accessory>(values.Select(x => ((Accessory)x)));
            }

            if ((dr.IsNull("DefaultTasks") == false))
            {
                // Stored tasks are used only for their KeyId; each match is replaced by the task
                // as the provider currently returns it.
                var values2 = JsonConvert.DeserializeObject<IEnumerable<InterventionTask>>(dr["DefaultTasks"].ToString());
                var taskProvider = new SimpleObjectProvider<InterventionTask>();
                // GetAll runs whenever the column is non-null, before checking whether any task
                // keys were stored.
                var workshops = taskProvider.GetAll();
                if (values2 != null && values2.Count() > 0)
                {
                    // The collection is replaced as soon as one key was stored. For example,
                    // stored keys T1 and T9 with the provider holding T1 and T2 give one task, T1;
                    // T9 is dropped, and a key stored twice is added twice.
                    _defaulttasks = new ObservableCollection<InterventionTask>();
                    foreach (var item in values2)
                    {
                        foreach (var workshop in workshops)
                        {
                            // The serialize-then-deserialize round trip gives each default task a
                            // separate object from the one returned by GetAll.
                            if (item.KeyId == workshop.KeyId)
                                _defaulttasks.Add(JsonConvert.DeserializeObject<InterventionTask>(JsonConvert.SerializeObject(workshop)));
                        }
                    }
                }
            }
        }

        public object GetValue(string field)
        {
            // Matching ignores case, and unknown names return null.
            switch (field.ToUpper())
            {
                case @"KEYID":
                    return _keyId;
                case @"DESCRIPTION":
                    return _description;
                case @"DEFAULTACCESSORIES":
                    // Only the descriptions are written, so this column keeps no other Accessory
                    // data, and Fill rebuilds each accessory from its description string alone.
                    return JsonConvert.SerializeObject(_defaultAccessories.Select(x => x.Description));
                case @"DEFAULTTASKS":
                    // Whole task objects are written, although Fill reads back only their KeyId.
                    return JsonConvert.SerializeObject(_defaulttasks);
            }
            return null;
        }

        #endregion
    }
}
