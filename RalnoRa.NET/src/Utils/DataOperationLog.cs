/*
 * Writes an audit record for each create, read, update or delete event raised for one entity type.
 * DataOperationLog is the listener: each On* handler passes the operation, the entity's
 * assembly-qualified type name and a key from the supplied key function to SendToLog. SendToLog
 * fills a DataOperationRecord, takes the next id from the provider, seals the record with a SHA1
 * checksum of its HashText and saves it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    /// <summary>
    /// One stored log row. CheckSum must be the SHA1 of HashText, computed after every other field
    /// is set, because VerifyCheckSums recomputes it from the stored values.
    /// </summary>
    public class DataOperationRecord
    {
        #region Private properties
        private int _id;
        private int _userId;
        private int _terminal;
        private string _dataType;
        private DataOperations _operationFlags;
        private string _KeyId;
        private DateTime _osDate;
        private bool _fullOperationLog;
        /// <summary>
        /// Holds the entity as JSON, filled only when full logging is on.
        /// </summary>
        private string _lastState;
        private string _checkSum;
        #endregion

        #region Public properties
        public int Id { get => _id; set => _id = value; }
        public int UserId { get => _userId; set => _userId = value; }
        public int Terminal { get => _terminal; set => _terminal = value; }
        public string DataType { get => _dataType; set => _dataType = value; }
        public DataOperations OperationFlags { get => _operationFlags; set => _operationFlags = value; }
        public string KeyId { get => _KeyId; set => _KeyId = value; }
        public DateTime OSDate { get => _osDate; set => _osDate = value; }
        public bool FullOperationLog { get => _fullOperationLog; set => _fullOperationLog = value; }
        public string ObjectState { get => _lastState; set => _lastState = value; }
        public string CheckSum { get => _checkSum; set => _checkSum = value; }
        /// <summary>
        /// Joins every field except CheckSum, plus XDLicence.ClientVat, into the text that is
        /// hashed. ObjectState takes part only when FullOperationLog is true. Id, KeyId and
        /// DataType must be non-null here, or the ToString calls throw.
        /// </summary>
        public string HashText => Id.ToString() + KeyId.ToString() + DataType.ToString() + UserId.ToString() + Terminal.ToString() + OperationFlags.GetHashCode().ToString() + OSDate.ToString() + (FullOperationLog ? ObjectState : string.Empty) + XDLicence.ClientVat;
        #endregion
    }

    public class DataOperationLog : IDataOperationListener, IDisposable
    {
        #region Private fields
        private Type _type;
        private DataOperations _operations;
        /// <summary>
        /// Turns an entity into the key string saved as KeyId.
        /// </summary>
        private Func<object, string> _getKeyId;
        private bool _fullOperationLog;
        #endregion

        #region Public properties
        /// <summary>
        /// Operations being listened for
        /// </summary>
        public DataOperations Operations { get => _operations; set => _operations = value; }
        public bool FullOperationLog { get => _fullOperationLog; set => _fullOperationLog = value; }
        #endregion

        #region Constructor
        /// <summary>
        /// With fullOperationLog left at false, only the metadata is recorded, not the entity's
        /// state.
        /// </summary>
        public DataOperationLog(Type type, DataOperations operations, Func<object, string> getKeyId, bool fullOperationLog = false)
        {
            _type = type;
            Operations = operations;
            _getKeyId = getKeyId;
            FullOperationLog = fullOperationLog;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Reports the single type given at construction as the one to listen to.
        /// </summary>
        public List<Type> GetTypesToListen()
        {
            return new List<Type>() { _type };

        }

        /// <summary>
        /// Edition checks are not logged.
        /// </summary>
        public void OnCheckEdition(Entities.EntityCheckMessage message)
        {
        }

        /// <summary>
        /// Each handler records the runtime type's name, so a subclass instance logs its own type
        /// rather than the registered one.
        /// </summary>
        public void OnCreate(object entity)
        {
            SendToLog(DataOperations.Create, entity.GetType().AssemblyQualifiedName, GetObjectId(entity), entity);
        }

        public void OnDelete(object entity)
        {
            SendToLog(DataOperations.Delete, entity.GetType().AssemblyQualifiedName, GetObjectId(entity), entity);
        }

        public void OnRead(object entity)
        {
            SendToLog(DataOperations.Read, entity.GetType().AssemblyQualifiedName, GetObjectId(entity), entity);
        }

        public void OnUpdate(object entity)
        {
            SendToLog(DataOperations.Update, entity.GetType().AssemblyQualifiedName, GetObjectId(entity), entity);
        }


        public void Dispose()
        {
        }


        #endregion

        /// <summary>
        /// Order matters: ObjectState and Id must be set before the checksum because HashText
        /// includes both. Changing any field after hashing makes VerifyCheckSums fail for this
        /// record.
        /// </summary>
        private void SendToLog(DataOperations operation, string name, string keyId, object entity)
        {
            // Terminal comes from the ini settings and OSDate is local time; both are part of the
            // hash.
            DataOperationRecord opRecord = new DataOperationRecord()
            {
                DataType = name,
                KeyId = keyId,
                Terminal = IniFile.Terminal,
                OSDate = DateTime.Now,
                OperationFlags = operation,
                FullOperationLog = FullOperationLog,
                UserId = SystemSettings.CurrentUser.Id
            };

            if (FullOperationLog)
            {
                // Serializes the whole entity with Json.NET so the record keeps its state at the
                // time of the operation.
                opRecord.ObjectState = Newtonsoft.Json.JsonConvert.SerializeObject(entity);
            }

            Data.Providers.DataOperationLogProvider dataProvider = new Data.Providers.DataOperationLogProvider();
            // The id comes from the provider's sequence. VerifyCheckSums expects ids to run
            // without gaps from the first one.
            opRecord.Id = dataProvider.GetNextId();
            opRecord.CheckSum = Hash.GetHash(opRecord.HashText, Hash.HashType.SHA1, Encoding.UTF8);
            dataProvider.Save(opRecord, true);
        }

        /// <summary>
        /// Delegates to the key function supplied by the registering log definition.
        /// </summary>
        private string GetObjectId(object entity)
        {
            entity.GetType();

            return _getKeyId(entity);
        }
    }
}
