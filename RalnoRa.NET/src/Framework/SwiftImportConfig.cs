/*
 * Holds a list of import fields and a hash for one model type and turns them into JSON and back
 * for IConfig. Id is constant, while SecondaryId is the name of the model type passed to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using Newtonsoft.Json;

namespace RalnoRa.Framework
{
    public class SwiftImportConfig : IConfig
    {
        string _hash;
        Type _modelType;

        List<ImportDataField> _fields;

        public SwiftImportConfig(Type modelType)
        {
            _modelType = modelType;
        }

        public string Hash { get => _hash; set => _hash = value; }
        public List<ImportDataField> Fields { get => _fields; set => _fields = value; }


        #region IConfig

        public string Id { get => "SwiftImportConfig"; }
        public string SecondaryId { get => _modelType.Name; }

        public string Serialize()
        {
            if (this != null)
                return JsonConvert.SerializeObject(this);

            return string.Empty;
        }

        /// <summary>
        /// Returns false when the JSON fails to parse or yields null, as the text "null" does. On
        /// success only Fields and Hash are copied onto this instance; the model type given to the
        /// constructor stays as it was.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            SwiftImportConfig newConfig = null;
            try
            {
                newConfig = JsonConvert.DeserializeObject<SwiftImportConfig>(objectString);
            }
            catch (Exception)
            {
                return false;
            }
            if (newConfig != null)
            {
                Fields = newConfig.Fields;
                Hash = newConfig.Hash;
                return true;
            }

            return false;
        }

        #endregion
    }
}
