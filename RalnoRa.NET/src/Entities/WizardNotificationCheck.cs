/*
 * Stores one wizard notification flag per terminal: Id is fixed and SecondaryId is the current
 * terminal number. Serialize writes the flag plus both read-only ids as JSON, and Deserialize
 * copies only the flag back, returning false when parsing fails or yields null.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class WizardNotificationCheck : IConfig
    {
        public bool SaftNotification { get; set; }

        public string Id
        {
            get
            {
                return "WIZARDNOTIFICATIONCHECK";
            }
        }

        public string SecondaryId
        {
            get
            {
                // Read from IniFile.Terminal on each call rather than stored, so the result
                // follows that value at call time, not at construction.
                return IniFile.Terminal.ToString();
            }
        }

        public bool Deserialize(string objectString)
        {
            WizardNotificationCheck wnc;

            try
            {
                wnc = JsonConvert.DeserializeObject<WizardNotificationCheck>(objectString);
            }
            catch (Exception)
            {
                return false;
            }

            if (wnc != null)
            {
                // The only settable property, so it is the only value copied; the ids are fixed or
                // derived.
                this.SaftNotification = wnc.SaftNotification;

                return true;
            }

            return false;
        }

        public string Serialize()
        {
            if (this != null) return JsonConvert.SerializeObject(this);
            else return "";
        }
    }
}
