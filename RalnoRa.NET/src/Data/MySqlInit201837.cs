/*
 * Schema step for Version201837. It adds three MBReferences columns, creates
 * EntityComunicationLog, and deletes five EntityLayouts rows by fixed Guid values. The
 * post-execute SQL is empty.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    public class MySqlInit201837 : DatabaseInitializerBase
    {
        public MySqlInit201837(MySqlDA db) : base(db, DbScriptRunFromVersion.Version201837) { }

        /// <summary>
        /// ReceiptGuid and ValidationError are varchar columns of 50 and 255 characters, and
        /// NotToProcess is a boolean. All three are registered before the dictionary is returned.
        /// </summary>
        public override Dictionary<string, string> GetColumnCreationDictionary()
        {
            AddDatabaseColumn(new DbVarchar("MBReferences", "ReceiptGuid", 50, false, null));
            AddDatabaseColumn(new DbVarchar("MBReferences", "ValidationError", 255, false, null));
            AddDatabaseColumn(new DbBool("MBReferences", "NotToProcess", false, ""));
                        
            return this.ColumnCreationDictionary;
        }

        public override string GetExecuteCommands()
        {
            // EntityComunicationLog has no primary key, only three secondary indexes, so duplicate
            // rows are accepted. It is created as InnoDB with utf8. The DELETE is part of the text
            // on every call. Once those five rows are gone, it matches nothing and changes no
            // data.
            return
            @"
                CREATE TABLE IF NOT EXISTS EntityComunicationLog
                (
                  KeyId                     VARCHAR(25) NOT NULL,
                  ComunicationDescriptor    VARCHAR(255) NOT NULL,
                  SendDate                  DATETIME NOT NULL,
                  ComunicationType          INT(11) NOT NULL,
                  Subject                   VARCHAR(255) NOT NULL,
                  SendedTo                  VARCHAR(255) NULL,
  
                  INDEX idx_keyid (KeyId),
                  INDEX idx_senddate (SendDate),
                  INDEX idx_comunicationdescriptor (ComunicationDescriptor)
                )
                ENGINE=InnoDB DEFAULT CHARSET=utf8;
            " +
            @"
            DELETE FROM EntityLayouts WHERE Guid IN
            (
                '28db2cb2-8967-4a7c-9875-93a095222773',
                '3fbdda4d-f0e1-40f7-98af-e6fe759a5fde',
                '887ef5ac-c172-4325-a050-398b5db659a6',
                '9e5c8ea0-7c25-4537-9f4c-47ec610f3279',
                'a6509305-11db-414e-9a43-044c61fc4402'
            );";
        }

        public override string GetPostExecuteCommands()
        {
            return string.Empty;
        }


    }
}
