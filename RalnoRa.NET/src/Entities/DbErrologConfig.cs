/*
 * Stores one terminal's zipped error logs and the time they were collected as a configuration
 * record that is written as JSON. The record's Id is fixed and its SecondaryId starts as the
 * terminal number from IniFile. Description, permission and user are marked JsonIgnore, so only
 * LogData and ZipMemoryStream go into the JSON. Deserialize copies just those two fields back onto
 * an existing instance.
 */
using Newtonsoft.Json;
using System;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{

    public class DbErrologConfig : IConfigExtended
    {
        [JsonIgnore]
        public string Id
        {
            get
            {
                return "ERRORLOG";
            }
        }

        private string terminalNumber = IniFile.Terminal.ToString();
        [JsonIgnore]
        public string SecondaryId
        {
            get { return terminalNumber; }
            set { terminalNumber = value; }
        }


        [JsonIgnore]
        public string Description { get; set; }

        [JsonIgnore]
        public PermissionTypes PermissionType { get; set; }

        [JsonIgnore]
        public int UserId { get; set; }



        public DateTime LogData { get; set; }
        public byte[] ZipMemoryStream { get; set; }




        /// <summary>
        /// Description, permission and user come from the terminal and the current user when the
        /// object is built, not from JSON.
        /// </summary>
        public DbErrologConfig()
        {
            this.Description = "Erro log do terminal " + IniFile.Terminal.ToString();
            this.PermissionType = PermissionTypes.AllUsers;
            this.UserId = SystemSettings.CurrentUser.Id;
        }



        /// <summary>
        /// Parses into a temporary instance and keeps only the two serialized fields. Any exception
        /// gives false instead of being thrown, including input "null", where the temporary object
        /// is null.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            DbErrologConfig dbErrologConfig = null;


            try
            {
                dbErrologConfig = JsonConvert.DeserializeObject<DbErrologConfig>(objectString);
                this.ZipMemoryStream = dbErrologConfig.ZipMemoryStream;
                this.LogData = dbErrologConfig.LogData;

                return true;
            }
            catch
            {
                return false;
            }
        }

        public string Serialize()
        {
            if (this != null)
            {
                return JsonConvert.SerializeObject(this);

            }
            else
            {
                return String.Empty;
            }
        }
    }
}
