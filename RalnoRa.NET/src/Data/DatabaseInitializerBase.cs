using System;
using System.Collections.Generic;

namespace RalnoRa.Data
{
    /// <summary>
    /// class to do basic steps on database structural changes. You must provide in derived class a secuential logic of changes
    /// </summary>
    public abstract class DatabaseInitializerBase
    {
        /// <summary>
        /// RunFromVersion marks the version from which this step runs; it is set once here.
        /// </summary>
        public DatabaseInitializerBase(MySqlDA db, DbScriptRunFromVersion runFromVersion)
        {
            Database = db;
            RunFromVersion = runFromVersion;
        }
        public MySqlDA Database { get; set; }
        /// <summary>
        /// apenas o contrutor deveria atribuir o script inicial e o runFromVersion, a partir de onde irá executar o update de scripts
        /// </summary>
        public DbScriptRunFromVersion RunFromVersion { get; set; }
        /// <summary>
        /// Keys are lower case table names and values are the add column clauses for that table
        /// joined by commas.
        /// </summary>
        public Dictionary<string,string> ColumnCreationDictionary { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// Must provide the main script As much as possible not to be orded by Alphabetically because it is not relevant
        /// </summary>
        /// <returns></returns>
        public abstract string GetExecuteCommands();
        /// <summary>
        /// Must provide the column creations to run in ordered sequence
        /// </summary>
        /// <returns></returns>
        public abstract System.Collections.Generic.Dictionary<string, string> GetColumnCreationDictionary();
        /// <summary>
        /// Must provide the looping of semi proceduring code as indexes repair, removal of keys and others.
        /// </summary>
        /// <returns></returns>
        public abstract string GetPostExecuteCommands();

        /// <summary>
        /// Returns false when the column already exists, so the step adds nothing for it and a
        /// database that was already upgraded is left as it is.
        /// </summary>
        public bool AddDatabaseColumn(DatabaseColumnCreationDefinition col)
        {
            //if it is imported as scan of database version, these columns already exists and must not attempt to create again
            if (Database.ColumnExists(col.TableName, col.ColumnName))
                return false;
            //creates a dictionary where all commands by database table will be created in separate statements
            if (ColumnCreationDictionary == null)
                ColumnCreationDictionary = new Dictionary<string, string>();
            // Table names are lower cased, so "Items" and "items" share one entry and become one
            // statement.
            if (!ColumnCreationDictionary.ContainsKey(col.TableName.ToLower()))
                ColumnCreationDictionary.Add(col.TableName.ToLower(), col.GetAddColumnSqlString());
            else
                ColumnCreationDictionary[col.TableName.ToLower()] += ",\n" + col.GetAddColumnSqlString();

            return true;
        }

        /// <summary>
        /// Adds a raw table clause into the same per-table entry; unlike column adds it does not
        /// check the database first.
        /// </summary>
        public void AddDatabaseTableInstruction(string TableName, string action)
        {
            //creates a dictionary where all commands by database table will be created in separate statements
            if (ColumnCreationDictionary == null)
                ColumnCreationDictionary = new Dictionary<string, string>();
            if (!ColumnCreationDictionary.ContainsKey(TableName.ToLower()))
                ColumnCreationDictionary.Add(TableName.ToLower(), action);
            else
                ColumnCreationDictionary[TableName.ToLower()] += ",\n" + action;
        }

        /// <summary>
        /// to minimize boilerplate code in column creation process
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool[] AddDatabaseColumnToHeaders(DatabaseColumnCreationDefinition col)
        {
            // One result per table, in the order tried; false where the column already exists
            // there.
            bool[] returnable = new bool[4];
            // Changes the table name on the passed object, so after the call it names the last
            // table.
            col.TableName = "DocumentsHeaders";
            returnable[0] = AddDatabaseColumn(col);
            col.TableName = "DocumentsHeadersSub";
            returnable[1] = AddDatabaseColumn(col);
            col.TableName = "DocHeadersCanceled";
            returnable[2] = AddDatabaseColumn(col);
            col.TableName = "DocHeadersManual";
            returnable[3] = AddDatabaseColumn(col);
            return returnable;
        }

        /// <summary>
        /// to minimize boilerplate code in column creation process
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool[] AddDatabaseColumnToBodysVersion1(DatabaseColumnCreationDefinition col)
        {
            // Six body tables; results are in the order of the assignments below.
            bool[] returnable = new bool[6];
            col.TableName = "DocumentsBodys";
            returnable[0] = AddDatabaseColumn(col);
            col.TableName = "DocumentsBodysSub";
            returnable[1] = AddDatabaseColumn(col);
            col.TableName = "DocumentsBodysDeleted";
            returnable[2] = AddDatabaseColumn(col);
            col.TableName = "TmpDocumentsTables";
            returnable[3] = AddDatabaseColumn(col);

            col.TableName = "DocBodysCanceled";
            returnable[4] = AddDatabaseColumn(col);
            col.TableName = "DocBodysManual";
            returnable[5] = AddDatabaseColumn(col);
            return returnable;
        }

        /// <summary>
        /// to minimize boilerplate code in column creation process
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool[] AddDatabaseColumnToBodysVersion2(DatabaseColumnCreationDefinition col)
        {
            // Adds to the six tables of the first version, then to the open bodies table as index
            // 6.
            bool[] returnable = new bool[7];
            bool[] bodysVersion1 = AddDatabaseColumnToBodysVersion1(col);
            // Copies the six results; the size 6 must match the first version's array.
            for (int i = 0; i < 6; i++)
            {
                returnable[i] = bodysVersion1[i];
            }

            col.TableName = "DocumentsBodysOpen";
            returnable[6] = AddDatabaseColumn(col);
            return returnable;
        }

        /// <summary>
        /// to minimize boilerplate code in column creation process
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool[] AddDatabaseColumnToBodys(DatabaseColumnCreationDefinition col)
        {
            // Extends the second version's seven tables with suspended bodies at index 7.
            bool[] returnable = new bool[8];
            bool[] bodysVersion2 = AddDatabaseColumnToBodysVersion2(col);
            // Copies seven results; this count must match the second version's array.
            for(int i = 0; i < 7; i++)
            {
                returnable[i] = bodysVersion2[i];
            }

            col.TableName = "SuspendedDocumentsBodys";
            returnable[7] = AddDatabaseColumn(col);
            return returnable;
        }
    }
}
