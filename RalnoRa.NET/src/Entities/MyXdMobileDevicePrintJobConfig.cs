/*
 * Stores all MyXdMobileDevicePrintJob objects as one JSON config under the fixed key
 * MyXdMobileDevicePrintJobConfig. IsNew and IsChanged on each job are JsonIgnore, so they are not
 * stored.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalnoRa.Entities
{
    public class MyXdMobileDevicePrintJobConfig : IConfig
    {
        public List<MyXdMobileDevicePrintJob> MobileDevicePrintJobs { get; set; }

        public MyXdMobileDevicePrintJobConfig()
        {
            this.MobileDevicePrintJobs = new List<MyXdMobileDevicePrintJob>();
        }

        public string Id
        {
            get { return "MyXdMobileDevicePrintJobConfig"; }
        }

        public string SecondaryId { get { return string.Empty; } }

        public bool Deserialize(string objectString)
        {
            MyXdMobileDevicePrintJobConfig myObject;

            try
            {
                // Invalid JSON returns false and leaves the current list in place. A null result
                // also returns false.
                myObject = JsonConvert.DeserializeObject<MyXdMobileDevicePrintJobConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (myObject != null)
            {
                this.MobileDevicePrintJobs = myObject.MobileDevicePrintJobs;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Newtonsoft also writes the get-only Id and SecondaryId, which have no setter to read
        /// them back.
        /// </summary>
        public string Serialize() => JsonConvert.SerializeObject(this);
    }
}
