/*
 * Holds one scale driver's settings and converts them to and from JSON with Newtonsoft.Json
 * through the IConfig members. Id is one fixed value for every instance, while SecondaryId comes
 * from the scale's Guid, so the pair can tell scales apart. Deserialize parses into a temporary
 * instance first and only then copies its five fields into this one, so this object stays
 * unchanged whenever parsing throws or yields null.
 */
using RalnoRa.Entities;
using Newtonsoft.Json;
using System;

namespace RalnoRa.Scales
{
    public class ScaleDriverConfig : IConfig
    {
        private Guid _scaleGuid;
        /// <summary>
        /// Both strings start empty rather than null, so a fresh config serializes them as "".
        /// </summary>
        private string _idDriver = "";
        private string _scaleName = "";
        private bool _resetOnClose;
        private int _idShop;

        public ScaleDriverConfig ()
        {
        }

        public Guid ScaleGuid
        {
            get { return _scaleGuid; }
            set { _scaleGuid = value; }
        }

        public string IdDriver
        {
            get { return _idDriver; }
            set { _idDriver = value; }
        }

        public string ScaleName
        {
            get { return _scaleName; }
            set { _scaleName = value; }
        }

        public bool ResetOnClose
        {
            get { return _resetOnClose; }
            set { _resetOnClose = value; }
        }

        public int IdShop
        {
            get { return _idShop; }
            set { _idShop = value; }
        }

        public string Id => "GenericScale";

        public string SecondaryId => _scaleGuid.ToString();

        public string Serialize()
        {
            if (this != null) return JsonConvert.SerializeObject(this);
            return "";
        }

        public bool Deserialize(string objectString)
        {
            ScaleDriverConfig scaleConfig;
            try
            {
                // Malformed JSON makes this call throw; the catch turns that into a false result.
                scaleConfig = JsonConvert.DeserializeObject<ScaleDriverConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }
            // The JSON text null parses to a null object, which also returns false without
            // touching any field.
            if (scaleConfig != null)
            {
                _scaleGuid = scaleConfig.ScaleGuid;
                _idDriver = scaleConfig.IdDriver;
                _scaleName = scaleConfig.ScaleName;
                _resetOnClose = scaleConfig.ResetOnClose;
                _idShop = scaleConfig.IdShop;
                return true;
            }
            return false;
        }
    }
}
