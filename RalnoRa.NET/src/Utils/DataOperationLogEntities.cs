/*
 * Holds the stored settings for logging one entity type, and the base class that each per-type log
 * definition derives from. DataOperationLogConfig is saved as JSON through IConfig, keeping only
 * EntityType, OperationFlags and FullOperationLog. On Deserialize it builds an instance of the log
 * class named by EntityType and copies the flags onto it. DataOperationLogManager later reads that
 * instance through Entity to register a listener.
 */
using System;
using Newtonsoft.Json;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    /// <summary>
    /// EntityType names a log-definition class implementing IDataOperationLog, not the logged
    /// entity; the instance created from it supplies the logged type.
    /// </summary>
    public class DataOperationLogConfig : IConfig
    {
        #region Private properties
        private Type _entityType;
        /// <summary>
        /// Stored as int and cast to DataOperations when the listener is registered.
        /// </summary>
        private int _dataOperations;
        private bool _fullOperationLog;
        private IDataOperationLog _entity;
        #endregion

        #region Public properties
        public Type EntityType { get => _entityType; set => _entityType = value; }
        public int OperationFlags { get => _dataOperations; set => _dataOperations = value; }
        public bool FullOperationLog { get => _fullOperationLog; set => _fullOperationLog = value; }

        [JsonIgnore]
        public IDataOperationLog Entity
        {
            // Creates the definition lazily on first read, and returns null when no EntityType is
            // set. An instance made here keeps its own default flags, while one made in
            // Deserialize gets the stored ones.
            get
            {
                if (_entity == null && _entityType != null)
                {
                    _entity = (IDataOperationLog)Activator.CreateInstance(_entityType);
                }
                return _entity;
            }
        }
        #endregion

        #region IConfig Implementation
        [JsonIgnore]
        public string Id => "DataOperationLog";
        /// <summary>
        /// Uses the logged entity's type name, so several configs under the shared Id are told
        /// apart per entity type.
        /// </summary>
        [JsonIgnore]
        public string SecondaryId => Entity.EntityType.Name;

        /// <summary>
        /// Returns true after copying the parsed values onto this object. A null parse result
        /// returns false, and any exception is written to the log and also returns false.
        /// </summary>
        public bool Deserialize(string objectString)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<DataOperationLogConfig>(objectString);
                if (result != null)
                {
                    _entityType = result.EntityType;
                    _dataOperations = result.OperationFlags;
                    _fullOperationLog = result.FullOperationLog;

                    if (_entityType != null)
                    {
                        // A new instance is created even if one existed, so it carries the
                        // deserialized flags.
                        _entity = (IDataOperationLog)Activator.CreateInstance(_entityType);
                        _entity.FullOperationLog = _fullOperationLog;
                        _entity.OperationFlags = _dataOperations;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Write(e);

                return false;
            }
        }

        public string Serialize()
        {
            try
            {
                return JsonConvert.SerializeObject(this);
            }
            catch (Exception e)
            {
                Log.Write(e);

                // An empty string signals a failed serialization.
                return string.Empty;
            }
        }
        #endregion
    }

    /// <summary>
    /// T is the logged entity type; subclasses supply GetKeyId, which turns an instance into its
    /// record key.
    /// </summary>
    public abstract class DataOperationLogBase<T> : IDataOperationLog
    {
        private int _dataOperations;
        private bool _fullOperationLog;

        [JsonIgnore]
        public Type EntityType => typeof(T);
        public int OperationFlags { get => _dataOperations; set => _dataOperations = value; }
        public bool FullOperationLog { get => _fullOperationLog; set => _fullOperationLog = value; }

        /// <summary>
        /// Kept out of JSON because it is a delegate built by the subclass.
        /// </summary>
        [JsonIgnore]
        public abstract Func<object, string> GetKeyId { get; }
    }
}
