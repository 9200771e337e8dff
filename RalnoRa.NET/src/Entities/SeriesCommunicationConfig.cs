/*
 * Stores the series communication settings as JSON under the fixed id "SERIESCOMMUNICATION" with
 * an empty SecondaryId: an Active flag, a username and a password. Deserialize copies these three
 * values from parsed JSON. If parsing throws or the text parses to null, it returns false and
 * changes nothing.
 */
using System;
using RalnoRa.Utils;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public class SeriesCommunicationConfig : IConfig
    {
        public bool Active { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
        
        public string Id
        {
            get
            {
                return "SERIESCOMMUNICATION";
            }
        }
        
        public string SecondaryId
        {
            get
            {
                return "";
            }
        }
        
        public bool Deserialize(string objectString)
        {
            SeriesCommunicationConfig deserialized;

            try
            {
                deserialized = JsonConvert.DeserializeObject<SeriesCommunicationConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (deserialized != null)
            {
                this.Active = deserialized.Active;
                this.Username = deserialized.Username;
                this.Password = deserialized.Password;

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Id and SecondaryId have no JsonIgnore here, so the output includes them next to Active,
        /// Username and Password. Deserialize reads back only those last three.
        /// </summary>
        public String Serialize()
        {
            if (this != null) return JsonConvert.SerializeObject(this);
            else return "";
        }
    }
}
