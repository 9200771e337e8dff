/*
 * Builds MySQL DDL text from table descriptions and runs it through a DbUniversal connection to
 * create, alter and drop tables and columns, and to check for tables, columns and data. TableArgs
 * carries the table name and column lists, and TableColumn carries a name, type text and trailing
 * arguments; all of these are pasted into the SQL as given. Most commands return the connection's
 * result, or -1 after logging a failure. DropColumns, CreateProcedure and the lookups other than
 * TableFieldExists let exceptions reach the caller. Only the string literals in the LIKE lookups
 * are escaped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace RalnoRa.Utils
{
    public class MysqlTableManager
    {
        /// <summary>
        /// Maps CLR types to MySQL column types. Date and DateTime both map to DATETIME, and Guid
        /// and Bitmap map to VARCHAR columns.
        /// </summary>
        public static Dictionary<Type, String> CSharpToMysqlTypes = new Dictionary<Type, string>()
        {
            { typeof(String), "VARCHAR (255)" },
            { typeof(LongText), "TEXT"},
            { typeof(int), "INT" },
            { typeof(decimal), "DECIMAL (18,6)" },
            { typeof(bool), "BOOLEAN" },
            { typeof(Date), "DATETIME" },
            { typeof(DateTime), "DATETIME" },
            { typeof(Guid), "VARCHAR (50)" },
            {typeof(Bitmap),"VARCHAR (255)" }
        };



        public static int CreateTable(DbUniversal database, TableArgs tableArgs)
        {
            string create_sql = "";
            string primary_key_sql = "PRIMARY KEY (";

            // Keys a and b give "PRIMARY KEY (a, b)", but an empty key list leaves the parenthesis
            // open. Last() is compared by reference, so a column object that appears twice in the
            // list loses a separator.
            foreach (TableColumn pk in tableArgs.PrimaryKeys)
            {
                if (pk == tableArgs.PrimaryKeys.Last())
                {
                    primary_key_sql += pk.Name + ")";
                }
                else
                {
                    primary_key_sql += pk.Name + ", ";
                }
            }
            // Each column becomes its name, type and extra arguments; a null ExtraArgs adds
            // nothing but still leaves a trailing space.
            foreach (TableColumn position in tableArgs.Columns)
            {
                if (position == tableArgs.Columns.Last())
                {
                    create_sql += position.Name + " " + position.Type + " " + position.ExtraArgs;
                }
                else
                {
                    create_sql += position.Name + " " + position.Type + " " + position.ExtraArgs + ", ";
                }
            }
            // For columns id INT NOT NULL and name VARCHAR (255) with key id, this yields "CREATE
            // TABLE t (id INT NOT NULL, name VARCHAR (255) ,PRIMARY KEY (id));".
            var create_table = "CREATE TABLE " + tableArgs.TableName + " (" + create_sql + "," + primary_key_sql + ");";
            // Each index adds a CREATE INDEX statement named idx_ plus the column name to the same
            // command text, so the table and its indexes go out in one call. Indexes must not be
            // null.
            foreach (TableColumn position in tableArgs.Indexes)
            {
                create_table = create_table + "CREATE INDEX idx_" + position.Name + " ON " + tableArgs.TableName + "(" + position.Name + ");";
            }

            try
            {
                // On failure the transaction is rolled back, the error is logged and -1 is
                // returned.
                database.StartTransaction();
                int result = database.ExecuteCommand(create_table);
                database.CommitTransaction();
                return result;
            }
            catch (Exception e)
            {
                database.RollbackTransaction();
                Log.Write(e);
                return -1;
            }
        }

        public static int AlterTable(DbUniversal database, TableArgs tableArgs)
        {
            string create_sql = "";
            string primary_key_sql = "PRIMARY KEY (";

            foreach (TableColumn pk in tableArgs.PrimaryKeys)
            {
                if (pk == tableArgs.PrimaryKeys.Last())
                {
                    primary_key_sql += pk.Name + ")";
                }
                else
                {
                    primary_key_sql += pk.Name + ", ";
                }
            }
            foreach (TableColumn position in tableArgs.Columns)
            {
                if (position == tableArgs.Columns.Last())
                {
                    create_sql += position.Name + " " + position.Type + " " + position.ExtraArgs;
                }
                else
                {
                    create_sql += position.Name + " " + position.Type + " " + position.ExtraArgs + ", ";
                }
            }
            // Produces "ALTER TABLE t ADD (cols), ADD PRIMARY KEY (keys)", so the columns and the
            // key go out in one statement, with no transaction around it.
            string create_table = "ALTER TABLE " + tableArgs.TableName + " ADD (" + create_sql + "), ADD " + primary_key_sql;
            try
            {
                return database.ExecuteCommand(create_table);
            }
            catch (Exception e)
            {
                Log.Write(e);
                return -1;
            }
        }

        public static int DropTable(DbUniversal database, string tableName)
        {
            // The table name is inserted unquoted; errors are logged and give -1.
            string sql = "DROP TABLE " + tableName;
            try
            {
                return database.ExecuteCommand(sql);
            }
            catch (Exception e)
            {
                Log.Write(e);
                return -1;
            }
        }

        public static int DropColumns(DbUniversal database, TableArgs tableArgs)
        {
            var create_sql = "";
            // Produces " ALTER TABLE t DROP COLUMN a,  DROP COLUMN b". Unlike the other commands,
            // this method does not catch errors, so they reach the caller.
            foreach (TableColumn position in tableArgs.Columns)
            {
                if (position == tableArgs.Columns.Last())
                {
                    create_sql += " DROP COLUMN " + position.Name;
                }
                else
                {
                    create_sql += " DROP COLUMN " + position.Name + ", ";
                }
            }
            var create_table = " ALTER TABLE " + tableArgs.TableName + create_sql;
            return database.ExecuteCommand(create_table);
        }

        public static int AddColumns(DbUniversal database, TableArgs tableArgs)
        {
            var create_sql = "";
            // All columns become comma-separated ADD COLUMN clauses in a single ALTER TABLE
            // statement; on an error it is logged and -1 is returned.
            foreach (TableColumn position in tableArgs.Columns)
            {
                if (position == tableArgs.Columns.Last())
                {
                    create_sql += " ADD COLUMN " + position.Name + " " + position.Type + " " + position.ExtraArgs;
                }
                else
                {
                    create_sql += " ADD COLUMN " + position.Name + " " + position.Type + " " + position.ExtraArgs + ", ";
                }
            }
            var create_table = " ALTER TABLE " + tableArgs.TableName + create_sql;
            try
            {
                return database.ExecuteCommand(create_table);
            }
            catch (Exception e)
            {
                Log.Write(e);
                return -1;
            }
        }

        public static int AddColumn(DbUniversal database, string tableName, TableColumn tableCol)
        {
            var create_sql = " ADD COLUMN " + tableCol.Name + " " + tableCol.Type + " " + tableCol.ExtraArgs;
            var create_table = " ALTER TABLE " + tableName + create_sql;
            try
            {
                return database.ExecuteCommand(create_table);
            }
            catch (Exception e)
            {
                Log.Write(e);
                return -1;
            }
        }

        public static int DropColumn(DbUniversal database, string tableName, TableColumn tableCol)
        {
            // Unlike DropColumns, this single-column form logs errors and returns -1.
            var create_sql = " DROP COLUMN " + tableCol.Name;
            var create_table = " ALTER TABLE " + tableName + create_sql;
            try
            {
                return database.ExecuteCommand(create_table);
            }
            catch (Exception e)
            {
                Log.Write(e);
                return -1;
            }
        }

        public static bool TableExists(DbUniversal database, string tableName)
        {
            // Only quotes and backslashes are escaped, so % and _ in the name still act as LIKE
            // wildcards. A query error reaches the caller.
            var sql = "SHOW TABLES LIKE '" + EscapeLiteral(tableName) + "'";
            var dt = database.GetDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public static bool TableFieldExists(DbUniversal database, string tableName, string fieldName)
        {
            // The table name is inserted as is and only the field name is escaped. Any query error
            // returns true, so a failure looks the same as an existing field.
            var sql = "SHOW COLUMNS FROM " + tableName + " LIKE '" + EscapeLiteral(fieldName) + "'";
            try
            {
                var dt = database.GetDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {

                return true;
            }
        }

        public static List<string> GetColumns(DbUniversal database, string tableName)
        {
            var columnsList = new List<string>();
            var sql = "SHOW COLUMNS FROM " + tableName;
            var dt = database.GetDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                // The first column of SHOW COLUMNS output is the field name.
                columnsList.Add(row[0].ToString());
            }
            return columnsList;
        }

        public static void CreateProcedure(DbUniversal database)
        {
            // Dropping the procedure first lets it be recreated with the current body on every
            // call.
            var sql = "drop procedure if exists AddColumnUnlessExists";
            database.ExecuteCommand(sql);
            // The procedure adds fieldName with definition fieldDef to dbName.tableName only when
            // information_schema lists no such column. It builds the ALTER TABLE text and runs it
            // as a prepared statement.
            sql = "create procedure AddColumnUnlessExists(\r\n                        IN dbName tinytext,\r\n\t                    IN tableName tinytext,\r\n\t                    IN fieldName tinytext,\r\n\t                    IN fieldDef text)\r\n                    begin\r\n\t                    IF NOT EXISTS (\r\n\t\t                    SELECT * FROM information_schema.COLUMNS\r\n\t\t                    WHERE column_name=fieldName\r\n\t\t                    and table_name=tableName\r\n\t\t                    and table_schema=dbName\r\n\t\t                    )\r\n\t                    THEN\r\n\t\t                    set @ddl=CONCAT('ALTER TABLE ',dbName,'.',tableName,\r\n\t\t\t                    ' ADD COLUMN ',fieldName,' ',fieldDef);\r\n\t\t                    prepare stmt from @ddl;\r\n\t\t                    execute stmt;\r\n\t                    END IF;\r\n                    end;";
            database.ExecuteCommand(sql);
        }

        public static bool FieldContainsData(DbUniversal database, string tableName, string field)
        {
            // Reads the column from every row. Any row at all gives true, even when every value is
            // NULL, and a null table gives false.
            var sql = "SELECT " + field + " FROM " + tableName;
            var dt = database.GetDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Doubles backslashes and single quotes for a MySQL string literal, so a'b\c becomes
        /// a''b\\c. A null value is returned unchanged.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }

    /// <summary>
    /// Describes a table for the DDL methods. Its lists start null and must be set before any
    /// method that loops over them.
    /// </summary>
    public class TableArgs
    {
        private string _tableName;
        private List<TableColumn> _columns;
        private List<TableColumn> _primaryKeys;
        private List<TableColumn> _indexes;

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public List<TableColumn> Columns
        {
            get { return _columns; }
            set { _columns = value; }
        }

        public List<TableColumn> PrimaryKeys
        {
            get { return _primaryKeys; }
            set { _primaryKeys = value; }
        }

        public List<TableColumn> Indexes
        {
            get { return _indexes; }
            set { _indexes = value; }
        }

    }

    /// <summary>
    /// Describes one column. Type holds raw SQL type text, such as a value from CSharpToMysqlTypes,
    /// and ExtraArgs is appended after it as written.
    /// </summary>
    public class TableColumn
    {
        private string _name;
        private string _type;
        private string _extraArgs;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string ExtraArgs
        {
            get { return _extraArgs; }
            set { _extraArgs = value; }
        }
    }
}
