/*
 * Stores the list of MyXDCredentials as one JSON config under the fixed key MYXDCREDENTIALSCONFIG.
 * Deserialize replaces the list only when the text parses to an object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities
{

    /// <summary>
    /// Contains all MyXD credentials
    /// </summary>
    public class MyXDCredentialsConfig : IConfig
    {
        private List<MyXDCredentials> _credentials;

        public MyXDCredentialsConfig() { _credentials = new List<MyXDCredentials>(); }

        public string Id
        {
            get { return "MYXDCREDENTIALSCONFIG"; }
        }

        public string SecondaryId { get { return ""; } }

        public List<MyXDCredentials> Credentials { get => _credentials; set => _credentials = value; }

        public bool Deserialize(string objectString)
        {
            MyXDCredentialsConfig myObject;

            try
            {
                // Malformed JSON is caught and reported as false, and the current list is kept.
                // Text that parses to null also returns false.
                myObject = JsonConvert.DeserializeObject<MyXDCredentialsConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (myObject != null)
            {
                this.Credentials = myObject.Credentials;
                return true;
            }

            return false;
        }
        public string Serialize()
        {
            if (this != null)
            {
                // Newtonsoft also writes the get-only Id and SecondaryId. They are skipped on
                // reading because they have no setter.
                return JsonConvert.SerializeObject(this);
            }

            return "";
        }
    }
}
