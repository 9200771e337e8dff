/*
 * Holds one switch, whether the inbox is active, and stores it through IConfig as JSON: Serialize
 * writes the whole object and Deserialize fills this same instance back from such a string.
 */
namespace RalnoRa.Entities
{
    using System;

    using Newtonsoft.Json;

    using RalnoRa.Utils;

    /// <summary>
    /// Whether the terminal's inbox is in use, kept as one JSON config.
    /// </summary>
    public class InboxConfigBE : IConfig
    {
        /// <summary>
        /// A new config is active, and since Deserialize fills an existing instance, JSON without
        /// Active leaves it true.
        /// </summary>
        public InboxConfigBE() : this(true)
        {
        }

        public InboxConfigBE(bool active)
        {
            this.Active = active;
        }

        public bool Active { get; set; }

        #region IConfig Members

        public string Id
        {
            get { return "InboxConfigBE"; }
        }

        public string SecondaryId { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Malformed JSON is logged and reported as false instead of throwing.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                JsonConvert.PopulateObject(objectString, this);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        #endregion
    }
}
