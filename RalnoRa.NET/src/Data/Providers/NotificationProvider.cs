/*
 * Stores notifications in a Notifications table and loads back the ones addressed to a given
 * terminal and user. Save turns the notification into JSON, leaving out command members and
 * IsPersistent, and stores it with its Guid, target kind, target value and a type string. GetAll
 * selects the matching rows and passes each one to GetFromDataRow. GetFromDataRow resolves the
 * type string, deserializes the JSON into that type, then sets the identity and target fields from
 * the row's columns. Every query runs through the DbUniversal held in _currentDb, which is fixed
 * when the provider is constructed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers {

    public class NotificationProvider {

        private DbUniversal _currentDb;

        public NotificationProvider() {
            _currentDb = Db.CurrentDatabase;
        }

        public NotificationProvider(DbUniversal context) {
            _currentDb = context;
        }

        public bool Save( BaseNotification notification ) {

            IgnoreTypeContractResolver res = new IgnoreTypeContractResolver();
            // Sets up the resolver to skip DelegateCommand<CommandParameter> members of the
            // concrete notification type, so no commands end up in the stored JSON.
            res.Ignore( notification.GetType(), typeof(DelegateCommand<CommandParameter>) );
            // Don't save IsPersistent
            res.Ignore( typeof(BaseNotification), "IsPersistent" );

            /*
             * TargetTypeId
             * TargetValue -> UserId or TerminalId
             * DataType
             * Data
             */
            
            // Params for query
            var sqlParams = new List<DbParameter>();
            sqlParams.Add( _currentDb.CreateParameter( "@p_guid", notification.Id ) );
            sqlParams.Add( _currentDb.CreateParameter( "@p_targetTypeId", (int)notification.Target ) );
            sqlParams.Add( _currentDb.CreateParameter( "@p_targetValue", notification.TargetValue ) );
            // GetFromDataRow later passes this string to Type.GetType, so it must be a name that
            // Type.GetType can resolve, or the row is dropped on load.
            sqlParams.Add( _currentDb.CreateParameter( "@p_dataType", notification.GetStringType() ) );
            sqlParams.Add( _currentDb.CreateParameter( "@p_data", notification.ToJson( resolver: res ) ) );

            string sql = @"
                INSERT INTO Notifications ( Guid, TargetTypeId, TargetValue, DataType, Data )
                VALUES
                (@p_guid, @p_targetTypeId, @p_targetValue, @p_dataType, @p_data);";

            _currentDb.ExecuteCommand( sql, sqlParams.ToArray() );

            // Save returns true on every path that reaches this line.
            return true;
        }

        public bool Delete( BaseNotification notification ) {

            // Params for query
            var sqlParams = new List<DbParameter>();
            sqlParams.Add( _currentDb.CreateParameter( "@p_guid", notification.Id ) );
            
            // Matches by Guid alone; if no row matches, the table is left unchanged and the method
            // still returns true.
            string sql = "DELETE FROM Notifications WHERE Guid = @p_guid;";

            _currentDb.ExecuteCommand( sql, sqlParams.ToArray() );

            return true;
        }

        public List<BaseNotification> GetAll( int TerminalId, int UserId ) {

            // Params for query
            var sqlParams = new List<DbParameter>();
            sqlParams.Add( _currentDb.CreateParameter( "@p_terminalId", TerminalId ) );
            sqlParams.Add( _currentDb.CreateParameter( "@p_userId", UserId ) );

            // TargetTypeId 1 matches every caller, 2 only the given terminal and 3 only the given
            // user. For example, GetAll(5, 7) returns all type-1 rows, type-2 rows with
            // TargetValue 5 and type-3 rows with TargetValue 7.
            string sql = @"
                SELECT * FROM Notifications
                WHERE
                    TargetTypeId = 1 
                    OR
                    (TargetTypeId = 2 AND TargetValue = @p_terminalId)
                    OR
                    (TargetTypeId = 3 AND TargetValue = @p_userId)";
            
            var results = new List<BaseNotification>();

            var dt = _currentDb.GetDataTable( sql, sqlParams.ToArray() );
            foreach( DataRow dr in dt.Rows ) {
                var tmpNotification = GetFromDataRow( dr );
                // A row whose type can't be rebuilt gives null and is skipped, so one bad row
                // doesn't fail the whole load.
                if( tmpNotification == null ) {
                    continue;
                }


                results.Add( tmpNotification );
            }

            return results;
        }

        private BaseNotification GetFromDataRow( DataRow dr ) {
            BaseNotification res = null;

            if( !dr.IsNullOrNotExists( "DataType" ) && !dr.IsNullOrNotExists( "Data" ) ) {

                string jsonStr = dr["Data"].ToString();
                // Type.GetType returns null for a name it can't resolve; the result below is then
                // not a BaseNotification, and the as-cast gives null.
                Type tp = Type.GetType( dr["DataType"].ToString() );

                res = JsonConvert.DeserializeObject( jsonStr, tp ) as BaseNotification;

                if( res != null ) {
                    // IsPersistent was left out on save, so it is set here to mark the object as
                    // loaded. The column values then replace whatever the JSON held for Id, Target
                    // and TargetValue.
                    res.IsPersistent = true;
                    res.Id = new Guid( dr["Guid"].ToString() );
                    res.Target = (NotificationTarget)Convert.ToInt32( dr["TargetTypeId"] );
                    res.TargetValue = Convert.ToInt32( dr["TargetValue"] );
                }
            }

            return res;

        }
    }
}
