/*
 * Describes a script record keyed by a Guid, holding its script text, interface and entity type
 * names, a version number and a list of read-only blocks, all stored through IConfig. The explicit
 * IConfig.Id returns the constant "LiveScript" while the public Id is the Guid, and SecondaryId is
 * that Guid as text. Serialize writes the public properties not marked JsonIgnore. Deserialize
 * copies the parsed values back field by field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    [UniqueKeyId("Id")]
    public class LiveScript : IConfig
    {
        /// <summary>
        /// A new instance gets a fresh Guid, which Deserialize overwrites with the stored one.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        public LiveScript()
        {
            // JSON without a Version field keeps this 1 on the temporary instance, and so on the
            // copy too.
            Version = 1;
        }

        #region Properties

        [Browsable(false)]
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [Browsable(false)]
        public string ScriptData { get; set; }

        public string Interface { get; set; }

        public string EntityType { get; set; }

        public int Version { get; set; }

        public List<ReadOnlyBlock> BaseBlocks { get; set; }

        [Browsable(false)]
        [JsonIgnore]
        public string SecondaryId
        {
            get { return _id.ToString(); }
        }

        [JsonIgnore]
        public string AssembyNameHolder { get; set; }

        #endregion

        #region IConfig Members

        [Browsable(false)]
        string IConfig.Id
        {
            get { return "LiveScript"; }
        }


        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// A null parse result makes script.Id throw, which the catch logs and returns as false.
        /// AssembyNameHolder is neither serialized nor copied, so it keeps its current value.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                LiveScript script = JsonConvert.DeserializeObject<LiveScript>(objectString);

                _id = script.Id;
                ScriptData = script.ScriptData;
                Interface = script.Interface;
                EntityType = script.EntityType;
                Version = script.Version;
                BaseBlocks = script.BaseBlocks;
                return true;
            }
            catch (Exception exception)
            {
                Log.Write(exception);
                return false;
            }
        }
        #endregion
    }
}
