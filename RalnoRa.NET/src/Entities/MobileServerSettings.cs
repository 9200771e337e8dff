using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// One server setting sent to the handheld as a name and its value in text.
    /// </summary>
    public class MobileServerSettings
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public MobileServerSettings()
        {
        }

        public MobileServerSettings(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
