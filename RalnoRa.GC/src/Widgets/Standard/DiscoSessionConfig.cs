using System;
using RalnoRa.Entities;
using Newtonsoft.Json;

namespace RalnoRa.GC.Widgets.Standard
{
    /// <summary>
    /// Session config stored as JSON under the fixed Id "DiscoSession", with no secondary id.
    /// </summary>
    public class DiscoSessionConfig : IConfig
    {
        public string Id => "DiscoSession";

        public string SecondaryId => String.Empty;

        private DateTime _sessionDate;
        public DateTime SessionDate { 
            get => _sessionDate; 
            set { _sessionDate = value; }        
        }

        private int _sqlVersion;
        public int SqlVersion { 
            get => _sqlVersion; 
            set => _sqlVersion = value; 
        }

        /// <summary>
        /// Serializes both public properties. Id and SecondaryId are also written, since they are
        /// public getters.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Copies the parsed values into this instance; false when the text does not parse as this
        /// type. Malformed JSON returns false instead of throwing.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var value = JsonConvert.DeserializeObject<DiscoSessionConfig>(objectString);
                if (value != null)
                {
                    SessionDate = value.SessionDate;
                    SqlVersion = value.SqlVersion;
                }
                return value != null;
            }
            catch(Exception _)
            {
                return false;
            }
        }

    }
}
