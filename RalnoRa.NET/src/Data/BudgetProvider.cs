/*
 * Reads and writes rows of the BusinessAccountBudget table and maps them to BusinessAccountBudget
 * entities. Each entity has twelve decimal M columns and twelve integer T columns besides its
 * keys. All SQL goes through the one DbUniversal held in _currentDb, with values passed as named
 * parameters made by CreateParameter. Readers copy each non-null column by turning it into text
 * and parsing it back, so a null column leaves that property at the entity's default. Most methods
 * log exceptions and turn them into null, false or 0 instead of throwing. Several queries add the
 * SecundaryId filter to their SQL text only when that argument is non-null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;
namespace RalnoRa.Data
{
    /// <summary>
    /// Offers lookup by an int key and by a string key. The string overload parses its key and then
    /// defers to the int overload, so both follow the same mapping rules.
    /// </summary>
    public class BudgetProvider : RalnoRa.Data.IEntityProvider<BusinessAccountBudget>, RalnoRa.Data.IEntityProvider<BusinessAccountBudget, string>
    {
        /// <summary>
        /// Every query and command in the class runs against this connection object. It is set once
        /// in a constructor and never replaced, so one instance always talks to the same database.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// Reads Db.CurrentDatabase once, at construction. If that static value is reassigned
        /// later, this instance keeps using the object it captured.
        /// </summary>
        public BudgetProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Lets the caller choose the database object, for example one shared with other providers.
        /// The argument is stored as given, with no null check here.
        /// </summary>
        public BudgetProvider(DbUniversal context)
        {
            _currentDb = context;
        }

        /// <summary>
        /// Parses the text key and delegates to Get(int). Get(int) catches its own failures and
        /// returns null, so the catch below only sees errors from the parse.
        /// </summary>
        public BusinessAccountBudget Get(string KeyId)
        {
            try
            {
                // Convert.ToInt32(string) maps null to 0, so Get(null) queries Id 0. Text such as
                // "" or "abc" throws FormatException, and "99999999999" throws OverflowException.
                // "42" becomes Get(42).
                return Get(Convert.ToInt32(KeyId));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // A key that cannot be parsed yields a freshly constructed entity, not null. A
                // well-formed key with no matching row still yields null, which comes from
                // Get(int).
                return new BusinessAccountBudget();
            }
        }

        /// <summary>
        /// Fetches one row by primary key and fills a new entity column by column. Returns null
        /// both when no row comes back and when the query or a conversion throws, after logging the
        /// exception.
        /// </summary>
        public BusinessAccountBudget Get(int Id)
        {
            BusinessAccountBudget Entity;
            DataRow tableRow;	

            // The column list here matches the one in GetAll, GetAllByBudget and
            // getBudgetEntriesList. The mapping below reads the columns by name, so a column added
            // to the table must be added to both the SQL and the mapping.
            string sqlStatement = @"select 
                                      Id, BudgetId, Year, 
                                      EntityId, EntityDescription, 
                                      M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, SecundaryId
                                    from BusinessAccountBudget
                                    Where   
                                      Id = @p_id;";

            try
            {
                DbParameter[] parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_id", Id);

                // A null row from GetDataRow is treated as "not found" further down.
                tableRow = _currentDb.GetDataRow(sqlStatement, parameters);

                if (tableRow != null)
                {
                    Entity = new BusinessAccountBudget();

	                // Id is taken from the argument, not from the row, because the WHERE clause
	                // already fixes it to that value.
	                Entity.Id = Id; 

	                // Every column is guarded by IsNull before it is converted. Convert.ToInt32 on
	                // DBNull text would fail, so a null column instead leaves the property at
	                // whatever the new entity starts with.
	                if (tableRow.IsNull("BudgetId") == false) { Entity.BudgetId = Convert.ToInt32(tableRow["BudgetId"].ToString()); } 
	                if (tableRow.IsNull("Year") == false) { Entity.Year = Convert.ToInt32(tableRow["Year"].ToString()); } 
	                if (tableRow.IsNull("EntityId") == false) { Entity.EntityId = Convert.ToInt32(tableRow["EntityId"].ToString()); } 
	                if (tableRow.IsNull("EntityDescription") == false) { Entity.EntityDescription = tableRow["EntityDescription"].ToString(); } 
	                // The month amounts go through StringUtils.StringToDecimal on the column's
	                // text. The parsing rules for those values are therefore those of that helper,
	                // not of Convert.
	                if (tableRow.IsNull("M1") == false) { Entity.M1 = StringUtils.StringToDecimal(tableRow["M1"].ToString()); } 
	                if (tableRow.IsNull("M2") == false) { Entity.M2 = StringUtils.StringToDecimal(tableRow["M2"].ToString()); } 
	                if (tableRow.IsNull("M3") == false) { Entity.M3 = StringUtils.StringToDecimal(tableRow["M3"].ToString()); } 
	                if (tableRow.IsNull("M4") == false) { Entity.M4 = StringUtils.StringToDecimal(tableRow["M4"].ToString()); } 
	                if (tableRow.IsNull("M5") == false) { Entity.M5 = StringUtils.StringToDecimal(tableRow["M5"].ToString()); } 
	                if (tableRow.IsNull("M6") == false) { Entity.M6 = StringUtils.StringToDecimal(tableRow["M6"].ToString()); } 
	                if (tableRow.IsNull("M7") == false) { Entity.M7 = StringUtils.StringToDecimal(tableRow["M7"].ToString()); } 
	                if (tableRow.IsNull("M8") == false) { Entity.M8 = StringUtils.StringToDecimal(tableRow["M8"].ToString()); } 
	                if (tableRow.IsNull("M9") == false) { Entity.M9 = StringUtils.StringToDecimal(tableRow["M9"].ToString()); } 
	                if (tableRow.IsNull("M10") == false) { Entity.M10 = StringUtils.StringToDecimal(tableRow["M10"].ToString()); } 
	                if (tableRow.IsNull("M11") == false) { Entity.M11 = StringUtils.StringToDecimal(tableRow["M11"].ToString()); } 
	                if (tableRow.IsNull("M12") == false) { Entity.M12 = StringUtils.StringToDecimal(tableRow["M12"].ToString()); } 
	                // Convert.ToInt32 on the text needs a whole number. A stored "2" gives 2, but
	                // text such as "2.5" throws FormatException. That lands in the catch, so the
	                // whole lookup returns null.
	                if (tableRow.IsNull("T1") == false) { Entity.T1 = Convert.ToInt32(tableRow["T1"].ToString()); } 
	                if (tableRow.IsNull("T2") == false) { Entity.T2 = Convert.ToInt32(tableRow["T2"].ToString()); } 
	                if (tableRow.IsNull("T3") == false) { Entity.T3 = Convert.ToInt32(tableRow["T3"].ToString()); } 
	                if (tableRow.IsNull("T4") == false) { Entity.T4 = Convert.ToInt32(tableRow["T4"].ToString()); } 
	                if (tableRow.IsNull("T5") == false) { Entity.T5 = Convert.ToInt32(tableRow["T5"].ToString()); } 
	                if (tableRow.IsNull("T6") == false) { Entity.T6 = Convert.ToInt32(tableRow["T6"].ToString()); } 
	                if (tableRow.IsNull("T7") == false) { Entity.T7 = Convert.ToInt32(tableRow["T7"].ToString()); } 
	                if (tableRow.IsNull("T8") == false) { Entity.T8 = Convert.ToInt32(tableRow["T8"].ToString()); } 
	                if (tableRow.IsNull("T9") == false) { Entity.T9 = Convert.ToInt32(tableRow["T9"].ToString()); } 
	                if (tableRow.IsNull("T10") == false) { Entity.T10 = Convert.ToInt32(tableRow["T10"].ToString()); } 
	                if (tableRow.IsNull("T11") == false) { Entity.T11 = Convert.ToInt32(tableRow["T11"].ToString()); } 
	                if (tableRow.IsNull("T12") == false) { Entity.T12 = Convert.ToInt32(tableRow["T12"].ToString()); } 
	                // SecundaryId is kept as text in the entity, whatever type the column has in
	                // the table.
	                if (tableRow.IsNull("SecundaryId") == false) { Entity.SecundaryId = tableRow["SecundaryId"].ToString(); } 

                    return Entity;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the parameter setup, the query or a conversion is logged and
                // reported as null. Null is the same value the method returns for a missing row.
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Loads every row of the table, ordered by BudgetId and then Year. Returns an empty list
        /// when the table is empty and null when anything throws. A single bad value in any row
        /// discards the whole result.
        /// </summary>
        public List<BusinessAccountBudget> GetAll()
        {
            BusinessAccountBudget Entity;
            List<BusinessAccountBudget> Entities = new List<BusinessAccountBudget>();
            DataTable tableRows;

            // Unlike the other list readers, this query fixes a sort order: ascending BudgetId,
            // then Year within each budget.
            string sqlStatement = @"select 
                                      Id, BudgetId, Year, 
                                      EntityId, EntityDescription, 
                                      M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, SecundaryId
                                    from BusinessAccountBudget Order by BudgetId, Year;";

            try
            {
                  tableRows = _currentDb.GetDataTable(sqlStatement);

                  // The loop would simply run zero times on an empty table. Either way the method
                  // returns the empty list created above, not null.
                  if (tableRows.Rows.Count > 0)
                  {
                      for (int i = 0; i < tableRows.Rows.Count; i++)
                      {
                          DataRow tableRow = tableRows.Rows[i];
                          Entity = new BusinessAccountBudget();

		                  // Here Id is read from the row, since no single key is known in advance.
		                  // A null Id leaves the entity's default.
		                  if (tableRow.IsNull("Id") == false) { Entity.Id = Convert.ToInt32(tableRow["Id"].ToString());}	
		                  if (tableRow.IsNull("BudgetId") == false) { Entity.BudgetId = Convert.ToInt32(tableRow["BudgetId"].ToString());}
		                  if (tableRow.IsNull("Year") == false) { Entity.Year = Convert.ToInt32(tableRow["Year"].ToString());}
		                  if (tableRow.IsNull("EntityId") == false) { Entity.EntityId = Convert.ToInt32(tableRow["EntityId"].ToString());}
		                  if (tableRow.IsNull("EntityDescription") == false) { Entity.EntityDescription = tableRow["EntityDescription"].ToString();}
		                  if (tableRow.IsNull("M1") == false) { Entity.M1 = StringUtils.StringToDecimal(tableRow["M1"].ToString());}
		                  if (tableRow.IsNull("M2") == false) { Entity.M2 = StringUtils.StringToDecimal(tableRow["M2"].ToString());}
		                  if (tableRow.IsNull("M3") == false) { Entity.M3 = StringUtils.StringToDecimal(tableRow["M3"].ToString());}
		                  if (tableRow.IsNull("M4") == false) { Entity.M4 = StringUtils.StringToDecimal(tableRow["M4"].ToString());}
		                  if (tableRow.IsNull("M5") == false) { Entity.M5 = StringUtils.StringToDecimal(tableRow["M5"].ToString());}
		                  if (tableRow.IsNull("M6") == false) { Entity.M6 = StringUtils.StringToDecimal(tableRow["M6"].ToString());}
		                  if (tableRow.IsNull("M7") == false) { Entity.M7 = StringUtils.StringToDecimal(tableRow["M7"].ToString());}
		                  if (tableRow.IsNull("M8") == false) { Entity.M8 = StringUtils.StringToDecimal(tableRow["M8"].ToString());}
		                  if (tableRow.IsNull("M9") == false) { Entity.M9 = StringUtils.StringToDecimal(tableRow["M9"].ToString());}
		                  if (tableRow.IsNull("M10") == false) { Entity.M10 = StringUtils.StringToDecimal(tableRow["M10"].ToString());}
		                  if (tableRow.IsNull("M11") == false) { Entity.M11 = StringUtils.StringToDecimal(tableRow["M11"].ToString());}
		                  if (tableRow.IsNull("M12") == false) { Entity.M12 = StringUtils.StringToDecimal(tableRow["M12"].ToString());}
		                  if (tableRow.IsNull("T1") == false) { Entity.T1 = Convert.ToInt32(tableRow["T1"].ToString());}
		                  if (tableRow.IsNull("T2") == false) { Entity.T2 = Convert.ToInt32(tableRow["T2"].ToString());}
		                  if (tableRow.IsNull("T3") == false) { Entity.T3 = Convert.ToInt32(tableRow["T3"].ToString());}
		                  if (tableRow.IsNull("T4") == false) { Entity.T4 = Convert.ToInt32(tableRow["T4"].ToString());}
		                  if (tableRow.IsNull("T5") == false) { Entity.T5 = Convert.ToInt32(tableRow["T5"].ToString());}
		                  if (tableRow.IsNull("T6") == false) { Entity.T6 = Convert.ToInt32(tableRow["T6"].ToString());}
		                  if (tableRow.IsNull("T7") == false) { Entity.T7 = Convert.ToInt32(tableRow["T7"].ToString());}
		                  if (tableRow.IsNull("T8") == false) { Entity.T8 = Convert.ToInt32(tableRow["T8"].ToString());}
		                  if (tableRow.IsNull("T9") == false) { Entity.T9 = Convert.ToInt32(tableRow["T9"].ToString());}
		                  if (tableRow.IsNull("T10") == false) { Entity.T10 = Convert.ToInt32(tableRow["T10"].ToString());}
		                  if (tableRow.IsNull("T11") == false) { Entity.T11 = Convert.ToInt32(tableRow["T11"].ToString());}
		                  if (tableRow.IsNull("T12") == false) { Entity.T12 = Convert.ToInt32(tableRow["T12"].ToString());}
		                  if (tableRow.IsNull("SecundaryId") == false) { Entity.SecundaryId = tableRow["SecundaryId"].ToString();}
                          	
                          Entities.Add(Entity);
                      }
                  }

                  // An empty list means no rows. Null means the query or a conversion failed and
                  // the error was logged.
                  return Entities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns every row of one budget, using the same column mapping as GetAll. The SQL has no
        /// ORDER BY, so row order is whatever the database returns.
        /// </summary>
        public List<BusinessAccountBudget> GetAllByBudget(int BudgetId)
        {
            DbParameter[] parameters;

            BusinessAccountBudget Entity;
            List<BusinessAccountBudget> Entities = new List<BusinessAccountBudget>();
            DataTable tableRows;

            string sqlStatement = @"select 
                                      Id, BudgetId, Year, 
                                      EntityId, EntityDescription,
                                      M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, SecundaryId
                                    from BusinessAccountBudget Where BudgetId = @p_id;";

            try
            {
                parameters = new DbParameter[1];
                // BudgetId is not the table's primary key, so this filter can match many rows. For
                // example, all years and entities that share BudgetId 3 come back together.
                parameters[0] = _currentDb.CreateParameter("@p_id", BudgetId);

                tableRows = _currentDb.GetDataTable(sqlStatement, parameters);

                if (tableRows.Rows.Count > 0)
                {
                    for (int i = 0; i < tableRows.Rows.Count; i++)
                    {
                        DataRow tableRow = tableRows.Rows[i];
                        Entity = new BusinessAccountBudget();

                        if (tableRow.IsNull("Id") == false) { Entity.Id = Convert.ToInt32(tableRow["Id"].ToString()); }
                        if (tableRow.IsNull("BudgetId") == false) { Entity.BudgetId = Convert.ToInt32(tableRow["BudgetId"].ToString()); }
                        if (tableRow.IsNull("Year") == false) { Entity.Year = Convert.ToInt32(tableRow["Year"].ToString()); }
                        if (tableRow.IsNull("EntityId") == false) { Entity.EntityId = Convert.ToInt32(tableRow["EntityId"].ToString()); }
                        if (tableRow.IsNull("EntityDescription") == false) { Entity.EntityDescription = tableRow["EntityDescription"].ToString(); }
                        if (tableRow.IsNull("M1") == false) { Entity.M1 = StringUtils.StringToDecimal(tableRow["M1"].ToString()); }
                        if (tableRow.IsNull("M2") == false) { Entity.M2 = StringUtils.StringToDecimal(tableRow["M2"].ToString()); }
                        if (tableRow.IsNull("M3") == false) { Entity.M3 = StringUtils.StringToDecimal(tableRow["M3"].ToString()); }
                        if (tableRow.IsNull("M4") == false) { Entity.M4 = StringUtils.StringToDecimal(tableRow["M4"].ToString()); }
                        if (tableRow.IsNull("M5") == false) { Entity.M5 = StringUtils.StringToDecimal(tableRow["M5"].ToString()); }
                        if (tableRow.IsNull("M6") == false) { Entity.M6 = StringUtils.StringToDecimal(tableRow["M6"].ToString()); }
                        if (tableRow.IsNull("M7") == false) { Entity.M7 = StringUtils.StringToDecimal(tableRow["M7"].ToString()); }
                        if (tableRow.IsNull("M8") == false) { Entity.M8 = StringUtils.StringToDecimal(tableRow["M8"].ToString()); }
                        if (tableRow.IsNull("M9") == false) { Entity.M9 = StringUtils.StringToDecimal(tableRow["M9"].ToString()); }
                        if (tableRow.IsNull("M10") == false) { Entity.M10 = StringUtils.StringToDecimal(tableRow["M10"].ToString()); }
                        if (tableRow.IsNull("M11") == false) { Entity.M11 = StringUtils.StringToDecimal(tableRow["M11"].ToString()); }
                        if (tableRow.IsNull("M12") == false) { Entity.M12 = StringUtils.StringToDecimal(tableRow["M12"].ToString()); }
                        if (tableRow.IsNull("T1") == false) { Entity.T1 = Convert.ToInt32(tableRow["T1"].ToString()); }
                        if (tableRow.IsNull("T2") == false) { Entity.T2 = Convert.ToInt32(tableRow["T2"].ToString()); }
                        if (tableRow.IsNull("T3") == false) { Entity.T3 = Convert.ToInt32(tableRow["T3"].ToString()); }
                        if (tableRow.IsNull("T4") == false) { Entity.T4 = Convert.ToInt32(tableRow["T4"].ToString()); }
                        if (tableRow.IsNull("T5") == false) { Entity.T5 = Convert.ToInt32(tableRow["T5"].ToString()); }
                        if (tableRow.IsNull("T6") == false) { Entity.T6 = Convert.ToInt32(tableRow["T6"].ToString()); }
                        if (tableRow.IsNull("T7") == false) { Entity.T7 = Convert.ToInt32(tableRow["T7"].ToString()); }
                        if (tableRow.IsNull("T8") == false) { Entity.T8 = Convert.ToInt32(tableRow["T8"].ToString()); }
                        if (tableRow.IsNull("T9") == false) { Entity.T9 = Convert.ToInt32(tableRow["T9"].ToString()); }
                        if (tableRow.IsNull("T10") == false) { Entity.T10 = Convert.ToInt32(tableRow["T10"].ToString()); }
                        if (tableRow.IsNull("T11") == false) { Entity.T11 = Convert.ToInt32(tableRow["T11"].ToString()); }
                        if (tableRow.IsNull("T12") == false) { Entity.T12 = Convert.ToInt32(tableRow["T12"].ToString()); }
                        if (tableRow.IsNull("SecundaryId") == false) { Entity.SecundaryId = tableRow["SecundaryId"].ToString(); }

                        Entities.Add(Entity);
                    }
                }
                // An unknown BudgetId gives an empty list. A failed query gives null.
                return Entities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes by Entity.Id only; no other property of the entity is used. A null entity throws
        /// NullReferenceException inside the try, so it is logged and reported as false.
        /// </summary>
        public bool Delete(BusinessAccountBudget Entity)
        {
            DbParameter[] parameters;

            string sqlStatement = @"Delete from BusinessAccountBudget   
                                    Where         
                                      Id = @p_id;";
            try
            {
                parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);

                // The count of affected rows is not examined.
                _currentDb.ExecuteCommand(sqlStatement, parameters);

                // True means the command ran without throwing, even if no row had that Id.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes every row that carries the given BudgetId, across all years and entities, in one
        /// command.
        /// </summary>
        public bool DeleteByBudget(int BudgetId)
        {
            DbParameter[] parameters;

            string sqlStatement = @"Delete from BusinessAccountBudget   
                                    Where         
                                      BudgetId = @p_id;";
            try
            {
                parameters = new DbParameter[1];
                parameters[0] = _currentDb.CreateParameter("@p_id", BudgetId);

                _currentDb.ExecuteCommand(sqlStatement, parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes rows where both EntityId and EntityDescription match. The same EntityId under
        /// another description is left alone.
        /// </summary>
        public bool DeleteByDescriptionEntityId(int EntityId, string EntityDescription)
        {
            DbParameter[] parameters;

            string sqlStatement = @"Delete from BusinessAccountBudget   
                                    Where         
                                      EntityId = @p_id and EntityDescription = @p_description;";
            try
            {
                parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_id", EntityId);
                parameters[1] = _currentDb.CreateParameter("@p_description", EntityDescription);

                _currentDb.ExecuteCommand(sqlStatement, parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes one entity. isNew chooses an INSERT of a new row or an UPDATE of the row with the
        /// entity's Id. Both branches bind the same 30 named values. The result is true when the
        /// command runs without throwing and false after logging any exception.
        /// </summary>
        public bool Save(BusinessAccountBudget Entity, bool isNew)
        {
            try
            {
                if (isNew == true)
                {
                    // One slot per column: Id, BudgetId, Year, EntityId, EntityDescription, M1 to
                    // M12, T1 to T12 and SecundaryId. Indexes 0 to 29 are all filled below.
                    DbParameter[] parameters = new DbParameter[30];

                    // The insert supplies Id itself, so the caller must set Entity.Id before
                    // saving a new entity. GetNextFreeId is one source of such a value.
                    string sqlStatement = @"insert into BusinessAccountBudget  ( 
                                                 Id, BudgetId, Year, 
                                                 EntityId, EntityDescription, 
                                                 M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, SecundaryId
                                                )
                                                VALUES (
                                                 @p_id, @p_budgetId, @p_year, 
                                                 @p_entityId, @p_entityDescription,
                                                 @p_m1, @p_m2, @p_m3, @p_m4, @p_m5, @p_m6, @p_m7, @p_m8, @p_m9, @p_m10, @p_m11, @p_m12, @p_t1, @p_t2, @p_t3, @p_t4, @p_t5, @p_t6, @p_t7, @p_t8, @p_t9, @p_t10, @p_t11, @p_t12, @p_secundaryId);";

                    // Parameter names must match the @p_ placeholders in the SQL text exactly. A
                    // misspelled name leaves a placeholder without a value.
                    parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);	
                    parameters[1] = _currentDb.CreateParameter("@p_budgetId", Entity.BudgetId);
                    parameters[2] = _currentDb.CreateParameter("@p_year", Entity.Year);
                    parameters[3] = _currentDb.CreateParameter("@p_entityId", Entity.EntityId);
                    parameters[4] = _currentDb.CreateParameter("@p_entityDescription", Entity.EntityDescription);
                    parameters[5] = _currentDb.CreateParameter("@p_m1", Entity.M1);
                    parameters[6] = _currentDb.CreateParameter("@p_m2", Entity.M2);
                    parameters[7] = _currentDb.CreateParameter("@p_m3", Entity.M3);
                    parameters[8] = _currentDb.CreateParameter("@p_m4", Entity.M4);
                    parameters[9] = _currentDb.CreateParameter("@p_m5", Entity.M5);
                    parameters[10] = _currentDb.CreateParameter("@p_m6", Entity.M6);
                    parameters[11] = _currentDb.CreateParameter("@p_m7", Entity.M7);
                    parameters[12] = _currentDb.CreateParameter("@p_m8", Entity.M8);
                    parameters[13] = _currentDb.CreateParameter("@p_m9", Entity.M9);
                    parameters[14] = _currentDb.CreateParameter("@p_m10", Entity.M10);
                    parameters[15] = _currentDb.CreateParameter("@p_m11", Entity.M11);
                    parameters[16] = _currentDb.CreateParameter("@p_m12", Entity.M12);
                    parameters[17] = _currentDb.CreateParameter("@p_t1", Entity.T1);     
                    parameters[18] = _currentDb.CreateParameter("@p_t2", Entity.T2);
                    parameters[19] = _currentDb.CreateParameter("@p_t3", Entity.T3);
                    parameters[20] = _currentDb.CreateParameter("@p_t4", Entity.T4);
                    parameters[21] = _currentDb.CreateParameter("@p_t5", Entity.T5);
                    parameters[22] = _currentDb.CreateParameter("@p_t6", Entity.T6);
                    parameters[23] = _currentDb.CreateParameter("@p_t7", Entity.T7);
                    parameters[24] = _currentDb.CreateParameter("@p_t8", Entity.T8);
                    parameters[25] = _currentDb.CreateParameter("@p_t9", Entity.T9);
                    parameters[26] = _currentDb.CreateParameter("@p_t10", Entity.T10);
                    parameters[27] = _currentDb.CreateParameter("@p_t11", Entity.T11);
                    parameters[28] = _currentDb.CreateParameter("@p_t12", Entity.T12);
                    parameters[29] = _currentDb.CreateParameter("@p_secundaryId", Entity.SecundaryId);

            
                    _currentDb.ExecuteCommand(sqlStatement, parameters);
                }
                else
                {
                    DbParameter[] parameters = new DbParameter[30];

                    // Overwrites every non-key column with the entity's current values. Properties
                    // the caller did not set are written as their defaults, not left as they were.
                    string sqlStatement = @"UPDATE BusinessAccountBudget 
                                             SET 
                                                BudgetId = @p_budgetId, Year = @p_year, 
                                                 EntityId = @p_entityId, EntityDescription = @p_entityDescription,
                                                M1 = @p_m1,
                                                 M2 = @p_m2, M3 = @p_m3, M4 = @p_m4, M5 = @p_m5, M6 = @p_m6, M7 = @p_m7, 
                                                 M8 = @p_m8, M9 = @p_m9, M10 = @p_m10, M11 = @p_m11, M12 = @p_m12, 
                                                 T1 = @p_t1, T2 = @p_t2, T3 = @p_t3, T4 = @p_t4, T5 = @p_t5, T6 = @p_t6, 
                                                 T7 = @p_t7, T8 = @p_t8, T9 = @p_t9, T10 = @p_t10, T11 = @p_t11, T12 = @p_t12, SecundaryId = @p_secundaryId
                                             WHERE  
                                               Id = @p_id ;";

                    // Id appears only in the WHERE clause, so an update cannot change a row's
                    // primary key.
                    parameters[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                    parameters[1] = _currentDb.CreateParameter("@p_budgetId", Entity.BudgetId);
                    parameters[2] = _currentDb.CreateParameter("@p_year", Entity.Year);
                    parameters[3] = _currentDb.CreateParameter("@p_entityId", Entity.EntityId);
                    parameters[4] = _currentDb.CreateParameter("@p_entityDescription", Entity.EntityDescription);
                    parameters[5] = _currentDb.CreateParameter("@p_m1", Entity.M1);
                    parameters[6] = _currentDb.CreateParameter("@p_m2", Entity.M2);
                    parameters[7] = _currentDb.CreateParameter("@p_m3", Entity.M3);
                    parameters[8] = _currentDb.CreateParameter("@p_m4", Entity.M4);
                    parameters[9] = _currentDb.CreateParameter("@p_m5", Entity.M5);
                    parameters[10] = _currentDb.CreateParameter("@p_m6", Entity.M6);
                    parameters[11] = _currentDb.CreateParameter("@p_m7", Entity.M7);
                    parameters[12] = _currentDb.CreateParameter("@p_m8", Entity.M8);
                    parameters[13] = _currentDb.CreateParameter("@p_m9", Entity.M9);
                    parameters[14] = _currentDb.CreateParameter("@p_m10", Entity.M10);
                    parameters[15] = _currentDb.CreateParameter("@p_m11", Entity.M11);
                    parameters[16] = _currentDb.CreateParameter("@p_m12", Entity.M12);
                    parameters[17] = _currentDb.CreateParameter("@p_t1", Entity.T1);
                    parameters[18] = _currentDb.CreateParameter("@p_t2", Entity.T2);
                    parameters[19] = _currentDb.CreateParameter("@p_t3", Entity.T3);
                    parameters[20] = _currentDb.CreateParameter("@p_t4", Entity.T4);
                    parameters[21] = _currentDb.CreateParameter("@p_t5", Entity.T5);
                    parameters[22] = _currentDb.CreateParameter("@p_t6", Entity.T6);
                    parameters[23] = _currentDb.CreateParameter("@p_t7", Entity.T7);
                    parameters[24] = _currentDb.CreateParameter("@p_t8", Entity.T8);
                    parameters[25] = _currentDb.CreateParameter("@p_t9", Entity.T9);
                    parameters[26] = _currentDb.CreateParameter("@p_t10", Entity.T10);
                    parameters[27] = _currentDb.CreateParameter("@p_t11", Entity.T11);
                    parameters[28] = _currentDb.CreateParameter("@p_t12", Entity.T12);
                    parameters[29] = _currentDb.CreateParameter("@p_secundaryId", Entity.SecundaryId);

 
                    _currentDb.ExecuteCommand(sqlStatement, parameters);
                }

                // Reached by both branches once ExecuteCommand returns. An UPDATE whose Id matches
                // no row also ends here with true.
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Proposes the next BudgetId as the largest existing one plus one. For example, a maximum
        /// BudgetId of 7 gives 8, and an empty table gives 1. Because the query itself never yields
        /// less than 1, a result of 0 can only come from a missing row or a logged failure.
        /// </summary>
        public int GetNextFreeBudgetId()
        {
            DataRow tableRow;

            // On an empty table Max(BudgetId) is NULL, NULL + 1 is still NULL, and ifnull turns
            // that into 1.
            string sqlStatement = @"Select ifnull( Max(BudgetId) + 1,1) From BusinessAccountBudget";

            try
            {
                tableRow = _currentDb.GetDataRow(sqlStatement);

                if (tableRow != null)
                {
                    // The single unnamed result column is read by position, since it has no alias.
                    return Convert.ToInt32(tableRow[0].ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }

        /// <summary>
        /// Works like GetNextFreeBudgetId but on the primary key. A maximum Id of 41 gives 42 and
        /// an empty table gives 1, while 0 means the lookup failed. The value is read and used in
        /// separate steps, so two callers that both read before either inserts receive the same Id.
        /// </summary>
        public int GetNextFreeId()
        {
            DataRow tableRow;

            string sqlStatement = @"Select ifnull( Max(Id) + 1,1) From BusinessAccountBudget";

            try
            {
                tableRow = _currentDb.GetDataRow(sqlStatement);

                if (tableRow != null)
                {
                    return Convert.ToInt32(tableRow[0].ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }

        public void Fill(BusinessAccountBudget Entity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists the years that have rows for one EntityDescription, optionally narrowed to one
        /// SecundaryId, in ascending order. Returns an empty list when nothing matches and null
        /// after a logged failure.
        /// </summary>
        public List<int> getBudgetList(string EntityDescription, string SecundaryId = null)
        {
            DbParameter[] parameters;
            int year = 0;

            List<int> Years = new List<int>();
            DataTable tableRows;

            string sqlStatement = @"select distinct  Year  from BusinessAccountBudget Where EntityDescription = @p_entityDescription ";
            // With a null SecundaryId the filter is left out entirely, so rows with any
            // SecundaryId count. Passing a value restricts the result to rows whose SecundaryId
            // equals it.
            if(SecundaryId != null) 
            {
                sqlStatement += " and SecundaryId = @p_secundaryId ";
            }
            // GROUP BY Year already yields one row per year on top of DISTINCT. ORDER BY makes the
            // list ascending, for example 2023 then 2024.
            sqlStatement += " Group By Year  Order By Year ;";

            try
            {
                parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_entityDescription", EntityDescription);
                // The SecundaryId parameter is always created, even when the SQL text built above
                // does not reference it.
                parameters[1] = _currentDb.CreateParameter("@p_secundaryId", SecundaryId);

                tableRows = _currentDb.GetDataTable(sqlStatement, parameters);

                if (tableRows.Rows.Count > 0)
                {
                    for (int i = 0; i < tableRows.Rows.Count; i++)
                    {
                        DataRow tableRow = tableRows.Rows[i];
                        // year is declared outside the loop, so a null Year cell does not reset
                        // it. The value added is then the one from the previous row, or 0 if there
                        // was none.
                        if (tableRow.IsNull("Year") == false) { year = Convert.ToInt32(tableRow["Year"].ToString()); }
                        
                        Years.Add(year);
                    }
                }

                return Years;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns every row for one EntityDescription and year, optionally narrowed to one
        /// SecundaryId, ordered by EntityId. Only rows that exist in the table are returned;
        /// getBudgetFullEntriesList is the variant that also yields entities with no budget row.
        /// </summary>
        public List<BusinessAccountBudget> getBudgetEntriesList(string EntityDescription, int SelectedYear, string SecundaryId = null)
        {
            DbParameter[] parameters;

            BusinessAccountBudget Entity;
            List<BusinessAccountBudget> Entities = new List<BusinessAccountBudget>();
            DataTable tableRows;

            string sqlStatement = @"select 
                                      Id, BudgetId, Year, 
                                      EntityId, EntityDescription, 
                                      M1, M2, M3, M4, M5, M6, M7, M8, M9, M10, M11, M12, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, SecundaryId
                                    from BusinessAccountBudget Where EntityDescription = @p_entityDescription ";
            if (SecundaryId != null)
            {
                sqlStatement += " and SecundaryId = @p_secundaryId ";
            }
            // The year filter is appended after the optional SecundaryId filter so that both joins
            // onto the WHERE with "and". The ORDER BY must stay last in the text.
            sqlStatement += " and Year = @p_year order by EntityId;";

            try
            {
                // The array order (description, year, SecundaryId) differs from the order of the
                // placeholders in the SQL. Values are matched to placeholders by their names.
                parameters = new DbParameter[3];
                parameters[0] = _currentDb.CreateParameter("@p_entityDescription", EntityDescription);
                parameters[1] = _currentDb.CreateParameter("@p_year", SelectedYear);
                parameters[2] = _currentDb.CreateParameter("@p_secundaryId", SecundaryId);

                tableRows = _currentDb.GetDataTable(sqlStatement, parameters);

                if (tableRows.Rows.Count > 0)
                {
                    for (int i = 0; i < tableRows.Rows.Count; i++)
                    {
                        DataRow tableRow = tableRows.Rows[i];
                        Entity = new BusinessAccountBudget();

                        if (tableRow.IsNull("Id") == false) { Entity.Id = Convert.ToInt32(tableRow["Id"].ToString()); }
                        if (tableRow.IsNull("BudgetId") == false) { Entity.BudgetId = Convert.ToInt32(tableRow["BudgetId"].ToString()); }
                        if (tableRow.IsNull("Year") == false) { Entity.Year = Convert.ToInt32(tableRow["Year"].ToString()); }
                        if (tableRow.IsNull("EntityId") == false) { Entity.EntityId = Convert.ToInt32(tableRow["EntityId"].ToString()); }
                        if (tableRow.IsNull("EntityDescription") == false) { Entity.EntityDescription = tableRow["EntityDescription"].ToString(); }
                        if (tableRow.IsNull("M1") == false) { Entity.M1 = StringUtils.StringToDecimal(tableRow["M1"].ToString()); }
                        if (tableRow.IsNull("M2") == false) { Entity.M2 = StringUtils.StringToDecimal(tableRow["M2"].ToString()); }
                        if (tableRow.IsNull("M3") == false) { Entity.M3 = StringUtils.StringToDecimal(tableRow["M3"].ToString()); }
                        if (tableRow.IsNull("M4") == false) { Entity.M4 = StringUtils.StringToDecimal(tableRow["M4"].ToString()); }
                        if (tableRow.IsNull("M5") == false) { Entity.M5 = StringUtils.StringToDecimal(tableRow["M5"].ToString()); }
                        if (tableRow.IsNull("M6") == false) { Entity.M6 = StringUtils.StringToDecimal(tableRow["M6"].ToString()); }
                        if (tableRow.IsNull("M7") == false) { Entity.M7 = StringUtils.StringToDecimal(tableRow["M7"].ToString()); }
                        if (tableRow.IsNull("M8") == false) { Entity.M8 = StringUtils.StringToDecimal(tableRow["M8"].ToString()); }
                        if (tableRow.IsNull("M9") == false) { Entity.M9 = StringUtils.StringToDecimal(tableRow["M9"].ToString()); }
                        if (tableRow.IsNull("M10") == false) { Entity.M10 = StringUtils.StringToDecimal(tableRow["M10"].ToString()); }
                        if (tableRow.IsNull("M11") == false) { Entity.M11 = StringUtils.StringToDecimal(tableRow["M11"].ToString()); }
                        if (tableRow.IsNull("M12") == false) { Entity.M12 = StringUtils.StringToDecimal(tableRow["M12"].ToString()); }
                        if (tableRow.IsNull("T1") == false) { Entity.T1 = Convert.ToInt32(tableRow["T1"].ToString()); }
                        if (tableRow.IsNull("T2") == false) { Entity.T2 = Convert.ToInt32(tableRow["T2"].ToString()); }
                        if (tableRow.IsNull("T3") == false) { Entity.T3 = Convert.ToInt32(tableRow["T3"].ToString()); }
                        if (tableRow.IsNull("T4") == false) { Entity.T4 = Convert.ToInt32(tableRow["T4"].ToString()); }
                        if (tableRow.IsNull("T5") == false) { Entity.T5 = Convert.ToInt32(tableRow["T5"].ToString()); }
                        if (tableRow.IsNull("T6") == false) { Entity.T6 = Convert.ToInt32(tableRow["T6"].ToString()); }
                        if (tableRow.IsNull("T7") == false) { Entity.T7 = Convert.ToInt32(tableRow["T7"].ToString()); }
                        if (tableRow.IsNull("T8") == false) { Entity.T8 = Convert.ToInt32(tableRow["T8"].ToString()); }
                        if (tableRow.IsNull("T9") == false) { Entity.T9 = Convert.ToInt32(tableRow["T9"].ToString()); }
                        if (tableRow.IsNull("T10") == false) { Entity.T10 = Convert.ToInt32(tableRow["T10"].ToString()); }
                        if (tableRow.IsNull("T11") == false) { Entity.T11 = Convert.ToInt32(tableRow["T11"].ToString()); }
                        if (tableRow.IsNull("T12") == false) { Entity.T12 = Convert.ToInt32(tableRow["T12"].ToString()); }
                        if (tableRow.IsNull("SecundaryId") == false) { Entity.SecundaryId = tableRow["SecundaryId"].ToString(); }

                        Entities.Add(Entity);
                    }
                }

                return Entities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns one entity for every row of the table named by entityDataTable, whether or not
        /// it has a budget row. The budget row is found by matching that table's entityIdString
        /// column to EntityId for the given year and description. The table and column names are
        /// placed into the SQL text directly, not passed as parameters.
        /// </summary>
        public List<BusinessAccountBudget> getBudgetFullEntriesList(string EntityDescription, int SelectedYear, string entityDataTable, string entityIdString, string SecundaryId, string whereClause = "")
        {
            DbParameter[] parameters;

            BusinessAccountBudget Entity;
            List<BusinessAccountBudget> Entities = new List<BusinessAccountBudget>();
            DataTable tableRows;
            string sqlStatement = string.Empty;

            // LEFT JOIN keeps every row of entityDataTable. Where no budget row matches, the
            // budget columns come back NULL and IFNULL supplies defaults: the given description, 0
            // for each M, 2 for each T and 0 for SecundaryId. For example, entity ids 1, 2 and 3
            // with budget rows only for 1 and 3 give three entities, and entity 2 has M1 to M12 =
            // 0 and T1 to T12 = 2. EntityId is taken from the entity table, so it is set even
            // without a budget row.
            sqlStatement = "SELECT businessaccountbudget.Id, BudgetId, Year, IFNULL(EntityDescription, @p_entityDescription) as EntityDescription , " + entityDataTable + "." + entityIdString + " as EntityId, " +
                                    " IFNULL (M1,0) as M1,IFNULL (M2,0) as M2, IFNULL (M3,0) as M3,IFNULL (M4,0) as M4, IFNULL (M5,0) as M5,IFNULL (M6,0) as M6, IFNULL (M7,0) as M7,IFNULL (M8,0) as M8, IFNULL (M9,0) as M9,IFNULL (M10,0) as M10, IFNULL (M11,0) as M11,IFNULL (M12,0) as M12, " +
                                    "IFNULL (T1,2) as T1,IFNULL (T2,2) as T2, IFNULL (T3,2) as T3,IFNULL (T4,2) as T4, IFNULL (T5,2) as T5,IFNULL (T6,2) as T6, IFNULL (T7,2) as T7,IFNULL (T8,2) as T8, IFNULL (T9,2) as T9,IFNULL (T10,2) as T10, IFNULL (T11,2) as T11,IFNULL (T12,2) as T12, IFNULL (SecundaryId,0) as SecundaryId " +
                                    "    FROM " + entityDataTable +
                                    "    LEFT JOIN businessaccountbudget " +
                                    "   ON businessaccountbudget.EntityId = " + entityDataTable + "." + entityIdString + " and year = @p_year and EntityDescription = @p_entityDescription ";
            // Year, description and SecundaryId sit in the ON clause, not in a WHERE, so they only
            // decide which budget row joins. If they were moved into a WHERE, entities without a
            // matching budget row would drop out of the result instead of receiving defaults.
            if (SecundaryId != null)
            {
                sqlStatement = sqlStatement + " and businessaccountbudget.SecundaryId = @p_secundaryId ";
            }
            // whereClause lands directly after the ON conditions. Text starting with "and" becomes
            // another join condition, while text starting with "where" filters the joined rows. An
            // empty string, the default, adds nothing.
            sqlStatement = sqlStatement + " " + whereClause + " ";
            // Sorting is by the entity table's key column, so rows come back in entity order
            // whether or not they have a budget row.
            sqlStatement = sqlStatement + "   order by " + entityDataTable + "." + entityIdString + ";";


            try
            {
                parameters = new DbParameter[3];

                parameters[0] = _currentDb.CreateParameter("@p_year", SelectedYear);
                parameters[1] = _currentDb.CreateParameter("@p_entityDescription", EntityDescription);
                // All three parameters are always created. The SecundaryId one is referenced only
                // when the filter above was added.
                parameters[2] = _currentDb.CreateParameter("@p_secundaryId", SecundaryId);

                tableRows = _currentDb.GetDataTable(sqlStatement, parameters);

                if (tableRows.Rows.Count > 0)
                {
                    for (int i = 0; i < tableRows.Rows.Count; i++)
                    {
                        DataRow tableRow = tableRows.Rows[i];

                        Entity = new BusinessAccountBudget();

                        // Id, BudgetId and Year have no IFNULL, so for an entity without a budget
                        // row they stay NULL here and the entity keeps its defaults for them.
                        // Callers can use that to tell rows that still need inserting from rows
                        // that exist.
                        if (tableRow.IsNull("Id") == false) { Entity.Id = Convert.ToInt32(tableRow["Id"].ToString()); }
                        if (tableRow.IsNull("BudgetId") == false) { Entity.BudgetId = Convert.ToInt32(tableRow["BudgetId"].ToString()); }
                        if (tableRow.IsNull("Year") == false) { Entity.Year = Convert.ToInt32(tableRow["Year"].ToString()); }
                        // EntityId always comes from the entity table's key column. A budget row
                        // therefore never changes which entity the result belongs to.
                        if (tableRow.IsNull("EntityId") == false) { Entity.EntityId = Convert.ToInt32(tableRow["EntityId"].ToString()); }
                        if (tableRow.IsNull("EntityDescription") == false) { Entity.EntityDescription = tableRow["EntityDescription"].ToString(); }
                        if (tableRow.IsNull("M1") == false) { Entity.M1 = StringUtils.StringToDecimal(tableRow["M1"].ToString()); }
                        if (tableRow.IsNull("M2") == false) { Entity.M2 = StringUtils.StringToDecimal(tableRow["M2"].ToString()); }
                        if (tableRow.IsNull("M3") == false) { Entity.M3 = StringUtils.StringToDecimal(tableRow["M3"].ToString()); }
                        if (tableRow.IsNull("M4") == false) { Entity.M4 = StringUtils.StringToDecimal(tableRow["M4"].ToString()); }
                        if (tableRow.IsNull("M5") == false) { Entity.M5 = StringUtils.StringToDecimal(tableRow["M5"].ToString()); }
                        if (tableRow.IsNull("M6") == false) { Entity.M6 = StringUtils.StringToDecimal(tableRow["M6"].ToString()); }
                        if (tableRow.IsNull("M7") == false) { Entity.M7 = StringUtils.StringToDecimal(tableRow["M7"].ToString()); }
                        if (tableRow.IsNull("M8") == false) { Entity.M8 = StringUtils.StringToDecimal(tableRow["M8"].ToString()); }
                        if (tableRow.IsNull("M9") == false) { Entity.M9 = StringUtils.StringToDecimal(tableRow["M9"].ToString()); }
                        if (tableRow.IsNull("M10") == false) { Entity.M10 = StringUtils.StringToDecimal(tableRow["M10"].ToString()); }
                        if (tableRow.IsNull("M11") == false) { Entity.M11 = StringUtils.StringToDecimal(tableRow["M11"].ToString()); }
                        if (tableRow.IsNull("M12") == false) { Entity.M12 = StringUtils.StringToDecimal(tableRow["M12"].ToString()); }
                        if (tableRow.IsNull("T1") == false) { Entity.T1 = Convert.ToInt32(tableRow["T1"].ToString()); }
                        if (tableRow.IsNull("T2") == false) { Entity.T2 = Convert.ToInt32(tableRow["T2"].ToString()); }
                        if (tableRow.IsNull("T3") == false) { Entity.T3 = Convert.ToInt32(tableRow["T3"].ToString()); }
                        if (tableRow.IsNull("T4") == false) { Entity.T4 = Convert.ToInt32(tableRow["T4"].ToString()); }
                        if (tableRow.IsNull("T5") == false) { Entity.T5 = Convert.ToInt32(tableRow["T5"].ToString()); }
                        if (tableRow.IsNull("T6") == false) { Entity.T6 = Convert.ToInt32(tableRow["T6"].ToString()); }
                        if (tableRow.IsNull("T7") == false) { Entity.T7 = Convert.ToInt32(tableRow["T7"].ToString()); }
                        if (tableRow.IsNull("T8") == false) { Entity.T8 = Convert.ToInt32(tableRow["T8"].ToString()); }
                        if (tableRow.IsNull("T9") == false) { Entity.T9 = Convert.ToInt32(tableRow["T9"].ToString()); }
                        if (tableRow.IsNull("T10") == false) { Entity.T10 = Convert.ToInt32(tableRow["T10"].ToString()); }
                        if (tableRow.IsNull("T11") == false) { Entity.T11 = Convert.ToInt32(tableRow["T11"].ToString()); }
                        if (tableRow.IsNull("T12") == false) { Entity.T12 = Convert.ToInt32(tableRow["T12"].ToString()); }
                        if (tableRow.IsNull("SecundaryId") == false) { Entity.SecundaryId = tableRow["SecundaryId"].ToString(); }

                        Entities.Add(Entity);
                    }
                }

                // Holds one entry per row of entityDataTable that passes whereClause, or an empty
                // list if there are none. Null means a logged failure.
                return Entities;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the BudgetId used for one EntityDescription and year, optionally narrowed to one
        /// SecundaryId. Returns 0 when no row matches or after a logged failure.
        /// </summary>
        public int getCurrentBudgetID(string EntityDescription, int SelectedBudget, string SecundaryId = null)
        {
            DbParameter[] parameters;

            DataRow tableRow;
            string sqlStatement = " select BudgetId from businessaccountbudget  where EntityDescription = @p_entityDescription ";
            if (SecundaryId != null)
            {
                sqlStatement += " and SecundaryId = @p_secundaryId ";
            }
            // limit 1 takes a single BudgetId even if several rows match. With no ORDER BY, which
            // one is chosen among differing values is up to the database.
            sqlStatement += "and Year = @p_year limit 1 ;";

            parameters = new DbParameter[3];
            
            // The SelectedBudget argument is what gets compared with the Year column.
            parameters[0] = _currentDb.CreateParameter("@p_year", SelectedBudget);
            parameters[1] = _currentDb.CreateParameter("@p_entityDescription", EntityDescription);
            parameters[2] = _currentDb.CreateParameter("@p_secundaryId",  SecundaryId);


            try
            {                
                tableRow = _currentDb.GetDataRow(sqlStatement, parameters);

                if (tableRow != null)
                {
                    // The BudgetId is read by position from the only selected column.
                    return Convert.ToInt32(tableRow[0].ToString());
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return 0;
            }
        }

        /// <summary>
        /// Lists every distinct year in the table, across all descriptions and SecundaryIds.
        /// Returns an empty list for an empty table and null after a logged failure.
        /// </summary>
        public List<int> getFullBudgetList()
        {
            List<int> Years = new List<int>();
            DataTable tableRows;
            int year = 0;

            // With no ORDER BY, the years arrive in whatever order the database returns them.
            // Callers that need them sorted must sort them.
            string sqlStatement = @"select distinct  Year  from BusinessAccountBudget";

            try
            {
                tableRows = _currentDb.GetDataTable(sqlStatement);

                if (tableRows.Rows.Count > 0)
                {
                    for (int i = 0; i < tableRows.Rows.Count; i++)
                    {
                        DataRow tableRow = tableRows.Rows[i];
                        // As in getBudgetList, a null Year cell repeats the value from the
                        // previous row, or 0 for the first row.
                        if (tableRow.IsNull("Year") == false) { year = Convert.ToInt32(tableRow["Year"].ToString()); }

                        Years.Add(year);
                    }
                }

                return Years;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Lists every distinct EntityDescription in the table. Despite its name, the list Years
        /// holds these descriptions.
        /// </summary>
        public List<string> getEntityDescriptionList()
        {
            List<string> Years = new List<string>();
            DataTable tableRows;
            string EntityDescription = "";

            string sqlStatement = @"select distinct  EntityDescription  from BusinessAccountBudget";

            try
            {
                tableRows = _currentDb.GetDataTable(sqlStatement);

                if (tableRows.Rows.Count > 0)
                {
                    for (int i = 0; i < tableRows.Rows.Count; i++)
                    {
                        DataRow tableRow = tableRows.Rows[i];
                        // A null description repeats the previous row's value, or the empty string
                        // for the first row.
                        if (tableRow.IsNull("EntityDescription") == false) { EntityDescription = tableRow["EntityDescription"].ToString(); }

                        Years.Add(EntityDescription);
                    }
                }

                return Years;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        /// <summary>
        /// Removes rows where both SecundaryId and EntityDescription match. The same SecundaryId
        /// under another description is left alone. The int argument is bound as the value for the
        /// SecundaryId column.
        /// </summary>
        public bool DeleteByDescriptionSecundaryId(int SecundaryId, string EntityDescription)
        {
            DbParameter[] parameters;

            string sqlStatement = @"Delete from BusinessAccountBudget   
                                    Where         
                                      SecundaryId = @p_id and EntityDescription = @p_description;";
            try
            {
                parameters = new DbParameter[2];
                parameters[0] = _currentDb.CreateParameter("@p_id", SecundaryId);
                parameters[1] = _currentDb.CreateParameter("@p_description", EntityDescription);

                _currentDb.ExecuteCommand(sqlStatement, parameters);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// Fetches the budget row whose EntityId is -1 for one description and year, optionally
        /// narrowed to one SecundaryId. Returns the mapped entity, null when no row comes back, and
        /// null after a logged failure.
        /// </summary>
        public BusinessAccountBudget GetNullEntity(string EntityDescription, int SelectedYear, string SecundaryId, string whereClause)
        {

            DbParameter[] parameters;

            BusinessAccountBudget Entity = null;
            DataRow tableRow;
            string sqlStatement = string.Empty;

            // The same IFNULL defaults as in getBudgetFullEntriesList apply to the M, T and
            // SecundaryId columns. EntityId is read straight from the budget table and is never
            // NULL, because the WHERE fixes it to -1.
            sqlStatement = "SELECT businessaccountbudget.Id, BudgetId, Year, IFNULL(EntityDescription, @p_entityDescription) as EntityDescription , " +
                                    " businessaccountbudget.EntityId , " +
                                    " IFNULL (M1,0) as M1,IFNULL (M2,0) as M2, IFNULL (M3,0) as M3,IFNULL (M4,0) as M4, IFNULL (M5,0) as M5,IFNULL (M6,0) as M6, IFNULL (M7,0) as M7,IFNULL (M8,0) as M8, IFNULL (M9,0) as M9,IFNULL (M10,0) as M10, IFNULL (M11,0) as M11,IFNULL (M12,0) as M12, " +
                                    "IFNULL (T1,2) as T1,IFNULL (T2,2) as T2, IFNULL (T3,2) as T3,IFNULL (T4,2) as T4, IFNULL (T5,2) as T5,IFNULL (T6,2) as T6, IFNULL (T7,2) as T7,IFNULL (T8,2) as T8, IFNULL (T9,2) as T9,IFNULL (T10,2) as T10, IFNULL (T11,2) as T11,IFNULL (T12,2) as T12, IFNULL (SecundaryId,0) as SecundaryId " +
                                    "    FROM businessaccountbudget ";

            // Only rows with EntityId -1 qualify, so ordinary per-entity budget rows are never
            // returned here.
            sqlStatement = sqlStatement + " where businessaccountbudget.EntityId = -1 and businessaccountbudget.EntityDescription = @p_entityDescription and businessaccountbudget.Year = @p_year ";
            if (SecundaryId != null)
            {
                sqlStatement = sqlStatement + " and businessaccountbudget.SecundaryId = @p_secundaryId ";
            }
            // whereClause follows the WHERE conditions directly, so extra filters should start
            // with "and". There is no ORDER BY, so if several rows qualify the one returned is
            // whichever GetDataRow yields.
            sqlStatement = sqlStatement + " " + whereClause + " ";


            try
            {
                parameters = new DbParameter[3];

                parameters[0] = _currentDb.CreateParameter("@p_year", SelectedYear);
                parameters[1] = _currentDb.CreateParameter("@p_entityDescription", EntityDescription);
                parameters[2] = _currentDb.CreateParameter("@p_secundaryId", SecundaryId);

                tableRow = _currentDb.GetDataRow(sqlStatement, parameters);

                // Entity stays null unless a row arrives, which makes null the "not found" result
                // without a separate else branch.
                if (tableRow != null)
                {
                    Entity = new BusinessAccountBudget();

                    if (tableRow.IsNull("Id") == false) { Entity.Id = Convert.ToInt32(tableRow["Id"].ToString()); }
                    if (tableRow.IsNull("BudgetId") == false) { Entity.BudgetId = Convert.ToInt32(tableRow["BudgetId"].ToString()); }
                    if (tableRow.IsNull("Year") == false) { Entity.Year = Convert.ToInt32(tableRow["Year"].ToString()); }
                    if (tableRow.IsNull("EntityId") == false) { Entity.EntityId = Convert.ToInt32(tableRow["EntityId"].ToString()); }
                    if (tableRow.IsNull("EntityDescription") == false) { Entity.EntityDescription = tableRow["EntityDescription"].ToString(); }
                    if (tableRow.IsNull("M1") == false) { Entity.M1 = StringUtils.StringToDecimal(tableRow["M1"].ToString()); }
                    if (tableRow.IsNull("M2") == false) { Entity.M2 = StringUtils.StringToDecimal(tableRow["M2"].ToString()); }
                    if (tableRow.IsNull("M3") == false) { Entity.M3 = StringUtils.StringToDecimal(tableRow["M3"].ToString()); }
                    if (tableRow.IsNull("M4") == false) { Entity.M4 = StringUtils.StringToDecimal(tableRow["M4"].ToString()); }
                    if (tableRow.IsNull("M5") == false) { Entity.M5 = StringUtils.StringToDecimal(tableRow["M5"].ToString()); }
                    if (tableRow.IsNull("M6") == false) { Entity.M6 = StringUtils.StringToDecimal(tableRow["M6"].ToString()); }
                    if (tableRow.IsNull("M7") == false) { Entity.M7 = StringUtils.StringToDecimal(tableRow["M7"].ToString()); }
                    if (tableRow.IsNull("M8") == false) { Entity.M8 = StringUtils.StringToDecimal(tableRow["M8"].ToString()); }
                    if (tableRow.IsNull("M9") == false) { Entity.M9 = StringUtils.StringToDecimal(tableRow["M9"].ToString()); }
                    if (tableRow.IsNull("M10") == false) { Entity.M10 = StringUtils.StringToDecimal(tableRow["M10"].ToString()); }
                    if (tableRow.IsNull("M11") == false) { Entity.M11 = StringUtils.StringToDecimal(tableRow["M11"].ToString()); }
                    if (tableRow.IsNull("M12") == false) { Entity.M12 = StringUtils.StringToDecimal(tableRow["M12"].ToString()); }
                    if (tableRow.IsNull("T1") == false) { Entity.T1 = Convert.ToInt32(tableRow["T1"].ToString()); }
                    if (tableRow.IsNull("T2") == false) { Entity.T2 = Convert.ToInt32(tableRow["T2"].ToString()); }
                    if (tableRow.IsNull("T3") == false) { Entity.T3 = Convert.ToInt32(tableRow["T3"].ToString()); }
                    if (tableRow.IsNull("T4") == false) { Entity.T4 = Convert.ToInt32(tableRow["T4"].ToString()); }
                    if (tableRow.IsNull("T5") == false) { Entity.T5 = Convert.ToInt32(tableRow["T5"].ToString()); }
                    if (tableRow.IsNull("T6") == false) { Entity.T6 = Convert.ToInt32(tableRow["T6"].ToString()); }
                    if (tableRow.IsNull("T7") == false) { Entity.T7 = Convert.ToInt32(tableRow["T7"].ToString()); }
                    if (tableRow.IsNull("T8") == false) { Entity.T8 = Convert.ToInt32(tableRow["T8"].ToString()); }
                    if (tableRow.IsNull("T9") == false) { Entity.T9 = Convert.ToInt32(tableRow["T9"].ToString()); }
                    if (tableRow.IsNull("T10") == false) { Entity.T10 = Convert.ToInt32(tableRow["T10"].ToString()); }
                    if (tableRow.IsNull("T11") == false) { Entity.T11 = Convert.ToInt32(tableRow["T11"].ToString()); }
                    if (tableRow.IsNull("T12") == false) { Entity.T12 = Convert.ToInt32(tableRow["T12"].ToString()); }
                    if (tableRow.IsNull("SecundaryId") == false) { Entity.SecundaryId = tableRow["SecundaryId"].ToString(); }

                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
            // Reached after a successful query. The value is the filled entity, or null when no
            // row matched.
            return Entity;
        }

    }
}
