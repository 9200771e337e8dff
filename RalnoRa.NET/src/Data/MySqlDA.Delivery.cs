/*
 * Maps delivery-related MySQL tables to and from entity objects: delivery items, delivery regions,
 * a phone blacklist and customer addresses. It also looks up a postal code and seeds countries,
 * tax groups and sale-zone printer settings. Writes bind entity properties to named MySqlParameter
 * values, pass the SQL to ExecuteCommand and return its integer result unchanged. Single-row reads
 * go through GetDataRow and list reads through Db.CurrentDatabase.GetDataTable. Each reader copies
 * a column into the entity only when it is not DBNull, so missing values keep the entity's
 * defaults. Most methods write failures with Log.Write and then rethrow them, so callers still see
 * the exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Runtime.InteropServices;
using MySqlConnector;

namespace RalnoRa.Data
{
    public partial class MySqlDA: ISqlDA
    {
        #region DeliveryItem
        /// <summary>
        /// Seleciona os dados de um DeliveryItem de acordo com o id.
        /// </summary>
        /// <param name="entityId">id de busca do DeliveryItemBE</param>
        /// <returns>DeliveryItemBE</returns>
        public DeliveryItemBE DeliveryItemSelect(string entityId)
        {
            // The entity is created only after a row is found, so a miss returns null and never an
            // empty object.
            DeliveryItemBE entity;
            DataRow row;
            // The array has one slot for the single placeholder; its length must match the number
            // of parameters filled in below.
            MySqlParameter[] param = new MySqlParameter[1];
            // Columns are listed by name so the row indexer below can read each one by name. The
            // key is ItemKeyId, which is bound as text rather than as a numeric Id.
            string sql = @"SELECT  "
                + @" ItemKeyId "
                + @",Description "
                + @", Quantity "
                + @", Price "
                + @", Type "
                + @", Status "
                + @", OrderNumber "
                + @", GroupNumber "
                + @", DeliveryStatusId "
                + @", ProductionOrder "
                + @", DetailGuid "
                + @"  FROM DeliveryItem "
                + @"  WHERE ItemKeyId = @p_itemKeyId;";

            try
            {

                // The id travels as a bound parameter typed DbType.String, with its value set on
                // the next statement, and is never spliced into the SQL text.
                param[0] = new MySqlParameter("@p_itemKeyId", DbType.String); param[0].Value = entityId;

                //Executa o SQL
                row = GetDataRow(sql, param);

                // A null row means no item has that key. The method then returns null, so callers
                // must test the result before using it.
                if (row != null)
                {
                    entity = new DeliveryItemBE();
                    if (!row.IsNull("ItemKeyId"))
                        entity.ItemKeyId = row["ItemKeyId"].ToString();

                    if (!row.IsNull("Description"))
                        entity.Description = row["Description"].ToString();

                    // Quantity and Price are stored as the column's ToString text, so this method
                    // does no numeric parsing for them.
                    if (!row.IsNull("Quantity"))
                        entity.Quantity = row["Quantity"].ToString();

                    if (!row.IsNull("Price"))
                        entity.Price = row["Price"].ToString();

                    if (!row.IsNull("Type"))
                        entity.Type = row["Type"].ToString();

                    if (!row.IsNull("Status"))
                        entity.Status = row["Status"].ToString();

                    // Integer fields go through ToString and then Convert.ToInt32. Text that is
                    // not a whole number, such as "2.5", throws FormatException, which ends up in
                    // the catch below and fails the whole read.
                    if (!row.IsNull("OrderNumber"))
                        entity.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());

                    if (!row.IsNull("GroupNumber"))
                        entity.GroupNumber = Convert.ToInt32(row["GroupNumber"].ToString());

                    if (!row.IsNull("DeliveryStatusId"))
                        entity.DeliveryStatusId = Convert.ToInt32(row["DeliveryStatusId"].ToString());

                    if (!row.IsNull("ProductionOrder"))
                        entity.ProductionOrder = Convert.ToInt32(row["ProductionOrder"].ToString());

                    // The Guid constructor parses DetailGuid from text. A malformed value throws
                    // FormatException, so the caller never receives a half-filled entity.
                    if (!row.IsNull("DetailGuid"))
                        entity.DetailGuid = new Guid(row["DetailGuid"].ToString());

                    return entity;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // The exception is logged here and then rethrown, so the failure is recorded and
                // still reaches the caller.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Seleciona todos os registros da tabela de DeliveryItem
        /// </summary>
        /// <param name="strSelect">Filtro de Seleção. </param>
        /// <param name="strWhere">Filtro de busca. Ex.: " WHERE [Id=1]".</param>
        /// <returns>Lista com todos os registros DeliveryItemBE</returns>
        public List<DeliveryItemBE> DeliveryItemSelectAll(string strSelect, string strWhere)
        {
            List<DeliveryItemBE> entityList;
            DeliveryItemBE entity;
            DataRow row;
            DataTable table;
            // strSelect lands right after DetailGuid and before FROM, so any extra columns must
            // begin with a comma, as in ", Foo". strWhere follows the table name and must include
            // its own WHERE keyword, as in " WHERE Status = 'X'". Null or empty strings add
            // nothing and select every row. Extra columns are fetched but are not copied to the
            // entity.
            string sql = @"SELECT  "
                + @"  ItemKeyId "
                + @", Description"
                + @", Quantity"
                + @", Price"
                + @", Type"
                + @", Status"
                + @", OrderNumber"
                + @", GroupNumber"
                + @", DeliveryStatusId"
                + @", ProductionOrder"
                + @", DetailGuid "
                + strSelect + @"  FROM DeliveryItem "
                + strWhere + @";";

            try
            {
                // The composed text runs with no parameters, so any values inside strWhere must
                // already be written as SQL literals.
                table = Db.CurrentDatabase.GetDataTable(sql);
                // A null table returns null, while a table with zero rows returns an empty list.
                // Callers therefore get two different "nothing found" results and must handle
                // both.
                if (table != null)
                {
                    entityList = new List<DeliveryItemBE>();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        row = table.Rows[i];
                        // Null rows are skipped. The list keeps the row order the query produced,
                        // so ordering can only come from an ORDER BY carried in strWhere.
                        if (row != null)
                        {
                            // Each row gets a fresh entity, so a null column leaves that property
                            // at its default and never carries a value over from the previous row.
                            entity = new DeliveryItemBE();            
                            if (!row.IsNull("ItemKeyId"))
                                entity.ItemKeyId = row["ItemKeyId"].ToString();

                            if (!row.IsNull("Description"))
                                entity.Description = row["Description"].ToString();

                            if (!row.IsNull("Quantity"))
                                entity.Quantity = row["Quantity"].ToString();

                            if (!row.IsNull("Price"))
                                entity.Price = row["Price"].ToString();

                            if (!row.IsNull("Type"))
                                entity.Type = row["Type"].ToString();

                            if (!row.IsNull("Status"))
                                entity.Status = row["Status"].ToString();

                            if (!row.IsNull("OrderNumber"))
                                entity.OrderNumber = Convert.ToInt32(row["OrderNumber"].ToString());

                            if (!row.IsNull("GroupNumber"))
                                entity.GroupNumber = Convert.ToInt32(row["GroupNumber"].ToString());

                            if (!row.IsNull("DeliveryStatusId"))
                                entity.DeliveryStatusId = Convert.ToInt32(row["DeliveryStatusId"].ToString());

                            if (!row.IsNull("ProductionOrder"))
                                entity.ProductionOrder = Convert.ToInt32(row["ProductionOrder"].ToString());

                            if (!row.IsNull("DetailGuid"))
                                entity.DetailGuid = new Guid(row["DetailGuid"].ToString());

                            // Only the eleven columns listed above are mapped.
                            entityList.Add(entity);
                        }
                    }
                    return entityList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion
        #region DeliveryRegion



        /// <summary>
        /// Insere os dados de uma DeliveryRegion de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do DeliveryRegion</param>
        /// <returns></returns>
        public int DeliveryRegionInsert(DeliveryRegionBE entity)
        {
            // There are three parameters for Description, Value and Type. Id is not part of the
            // insert, so the table's own definition decides its value.
            MySqlParameter[] param = new MySqlParameter[3];
            string sql = @"Insert into DeliveryRegion("
                + @"  Description"
                + @", Value"
                + @", Type"
                + @")values("
                + @"  @p_description"
                + @", @p_value"
                + @", @p_type"
                + @");";

            try
            {

                // The (name, value) constructor lets the provider infer each parameter's type from
                // the property's runtime value rather than from a declared DbType.
                param[0] = new MySqlParameter("@p_description", entity.Description); 
                param[1] = new MySqlParameter("@p_value", entity.Value); 
                param[2] = new MySqlParameter("@p_type", entity.Type); 

                // ExecuteCommand's integer result is handed back unchanged.
                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Atualiza os dados de um DeliveryRegion de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do DeliveryRegion</param>
        /// <returns></returns>
        public int DeliveryRegionUpdate(DeliveryRegionBE entity)
        {
            // There are four parameters: the three data columns plus the Id that selects the row.
            MySqlParameter[] param = new MySqlParameter[4];
            // Every data column is overwritten, so the entity must hold all current values and not
            // only the changed ones. An Id that matches no row updates nothing, and SQL does not
            // report that as an error.
            string sql = @"Update DeliveryRegion set "
                + @"   Description = @p_description"
                + @", Value = @p_value"
                + @", Type = @p_type"
                + @" Where Id = @p_id ;";

            try
            {

                // @p_id is added first although it appears last in the SQL. MySqlConnector binds
                // parameters by name, so the array order does not need to follow the text.
                param[0] = new MySqlParameter("@p_id", entity.Id); 
                param[1] = new MySqlParameter("@p_description", entity.Description); 
                param[2] = new MySqlParameter("@p_value", entity.Value); 
                param[3] = new MySqlParameter("@p_type", entity.Type); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // Rethrown after logging, so a failed update still surfaces to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Deleta os dados de um DeliveryRegion de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do DeliveryRegion</param>
        /// <returns></returns>
        public int DeliveryRegionDelete(DeliveryRegionBE entity)
        {
            // A single parameter is enough because only the key is used.
            MySqlParameter[] param = new MySqlParameter[1];
            string sql = @"Delete from DeliveryRegion "
                + @"  Where "
                + @"     Id = @p_id;";

            try
            {

                // Only entity.Id is read and every other property is ignored, so an entity that
                // holds just the Id is enough to delete the row.
                param[0] = new MySqlParameter("@p_id", entity.Id); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Seleciona os dados de um DeliveryRegion de acordo com o Id.
        /// </summary>
        /// <param name="Id">Id de busca do DeliveryRegionBE</param>
        /// <returns>DeliveryRegionBE</returns>
        public DeliveryRegionBE DeliveryRegionSelect(int Id)
        {
            DeliveryRegionBE entity;
            DataRow row;
            MySqlParameter[] param = new MySqlParameter[1];
            // Reads the same four columns that DeliveryRegionSelectAll reads, so both methods
            // produce identical entities for the same row.
            string sql = @"SELECT "
 	            + @"  Id"
 	            + @", Description"
 	            + @", Value"
 	            + @", Type"
                + @"  FROM DeliveryRegion "
                + @"  WHERE Id = @p_id;";

            try
            {

                // The int Id is bound directly, so no text conversion happens before the lookup.
                param[0] = new MySqlParameter("@p_id", Id); 

                //Executa o SQL
                row = GetDataRow(sql, param);

                // No match gives null instead of an empty region.
                if (row != null)
                {
                    entity = new DeliveryRegionBE();
                    if (!row.IsNull("Id"))
                        entity.Id = Convert.ToInt32(row["Id"].ToString());
                
                    if (!row.IsNull("Description"))
                        entity.Description = row["Description"].ToString();
                
                    // Value is converted through StringUtils.StringToDecimal on the column's text
                    // form rather than by a direct cast.
                    if (!row.IsNull("Value"))
                        entity.Value = StringUtils.StringToDecimal(row["Value"].ToString());
                
                    // Type is stored as an int. A non-integer text form throws FormatException,
                    // which is logged and rethrown.
                    if (!row.IsNull("Type"))
                        entity.Type = Convert.ToInt32(row["Type"].ToString());

                    return entity;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Seleciona todos os registros da tabela de DeliveryRegion
        /// </summary>
        /// <returns>Lista com todos os registros DeliveryRegionBE</returns>
        public List<DeliveryRegionBE> DeliveryRegionSelectAll()
        {
        	List<DeliveryRegionBE> entityList;
            DeliveryRegionBE entity;
            DataRow row;
            DataTable table;
            // There is no filter and no ORDER BY, so every region comes back in whatever order
            // MySQL returns.
            string sql = @"SELECT "
 	            + @"  Id"
 	            + @", Description"
 	            + @", Value"
 	            + @", Type"
                + @"  FROM DeliveryRegion ;";

            try
            {
                // A fixed query with no parameters.
                table = Db.CurrentDatabase.GetDataTable(sql);
                // A null table yields null and an empty table yields an empty list.
                if (table != null)
                {
                    entityList = new List<DeliveryRegionBE>();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        row = table.Rows[i];
                        if (row != null)
                        {
                            entity = new DeliveryRegionBE();            
                            if (!row.IsNull("Id"))
                                entity.Id = Convert.ToInt32(row["Id"].ToString());
                                
                            if (!row.IsNull("Description"))
                                entity.Description = row["Description"].ToString();
                                
                            if (!row.IsNull("Value"))
                                entity.Value = StringUtils.StringToDecimal(row["Value"].ToString());
                                
                            if (!row.IsNull("Type"))
                                entity.Type = Convert.ToInt32(row["Type"].ToString());

                            // Every non-null row adds exactly one entity.
                            entityList.Add(entity);
                        }
                    }
                    return entityList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion
        #region DeliveryBlackList



        /// <summary>
        /// Insere os dados de uma DeliveryBlackList de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do DeliveryBlackList</param>
        /// <returns></returns>
        public int DeliveryBlackListInsert(DeliveryBlackListBE entity)
        {
            // Two parameters, for Phone and Description; Id is not inserted.
            MySqlParameter[] param = new MySqlParameter[2];
            string sql = @"Insert into DeliveryBlackList("
                + @"  Phone"
                + @", Description"
                + @")values("
                + @"  @p_phone"
                + @", @p_description"
                + @");";

            try
            {

                // The phone is bound as a parameter here, unlike the read below, which builds its
                // filter as text.
                param[0] = new MySqlParameter("@p_phone", entity.Phone); 
                param[1] = new MySqlParameter("@p_description", entity.Description); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Atualiza os dados de um DeliveryBlackList de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do DeliveryBlackList</param>
        /// <returns></returns>
        public int DeliveryBlackListUpdate(DeliveryBlackListBE entity)
        {
            // Three parameters: the Id used as the row key plus the two columns it overwrites.
            MySqlParameter[] param = new MySqlParameter[3];
            string sql = @"Update DeliveryBlackList set "
                + @"   Phone = @p_phone"
                + @", Description = @p_description"
                + @" Where Id = @p_id ;";

            try
            {

                // Binding is by name, so putting @p_id first does not clash with its last position
                // in the SQL.
                param[0] = new MySqlParameter("@p_id", entity.Id); 
                param[1] = new MySqlParameter("@p_phone", entity.Phone); 
                param[2] = new MySqlParameter("@p_description", entity.Description); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deleta os dados de um DeliveryBlackList de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do DeliveryBlackList</param>
        /// <returns></returns>
        public int DeliveryBlackListDelete(DeliveryBlackListBE entity)
        {
            MySqlParameter[] param = new MySqlParameter[1];
            // Deletes by Id only, so the phone and description on the entity play no part.
            string sql = @"Delete from DeliveryBlackList "
                + @"  Where "
                + @"     Id = @p_id;";

            try
            {

                param[0] = new MySqlParameter("@p_id", entity.Id); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Seleciona all os DeliveryBlackList de acordo com o telefone
        /// </summary>
        /// <param name="phoneNumber">Telefone de busca dos DeliveryBlackListBE </param>
        /// <returns>Lista de DeliveryBlackListBE</returns>
        public List<DeliveryBlackListBE> DeliveryBlackListSelectAll(string phoneNumber)
        {
        	List<DeliveryBlackListBE> entityList;
            DeliveryBlackListBE entity;
            DataRow row;
            DataTable table;
            // The filter starts empty, so a null or empty phoneNumber returns the whole blacklist.
            string filter = "";
            if (!String.IsNullOrEmpty(phoneNumber))
            {
                // Backslashes and then single quotes are doubled so the phone stays inside one
                // quoted literal. For example, 55'1 becomes '55''1'. The match is exact equality,
                // not a partial or LIKE match.
                filter = "  WHERE Phone = '" + phoneNumber.Replace("\\", "\\\\").Replace("'", "''") + "'";
            }

            // ORDER BY Description applies whether or not the phone filter is present, so results
            // are always sorted by description text.
            string sql = @"SELECT "
                + @"   Id"
                + @",  Phone"
                + @",  Description"
                + @"  FROM DeliveryBlackList "
                + filter
                + @"  ORDER BY Description ;";

            try
            {
                // Runs the composed text with no bound parameters.
                table = Db.CurrentDatabase.GetDataTable(sql);
                // A null table returns null. When no blacklist entry matches, the result is an
                // empty list, not null.
                if (table != null)
                {
                    entityList = new List<DeliveryBlackListBE>();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        row = table.Rows[i];
                        if (row != null)
                        {
                            entity = new DeliveryBlackListBE();            
                            // Id is parsed from text with Convert.ToInt32, so a non-integer value
                            // fails the whole call.
                            if (!row.IsNull("Id"))
                                entity.Id = Convert.ToInt32(row["Id"].ToString());
                                
                            if (!row.IsNull("Phone"))
                                entity.Phone = row["Phone"].ToString();
                                
                            if (!row.IsNull("Description"))
                                entity.Description = row["Description"].ToString();

                            entityList.Add(entity);
                        }
                    }
                    return entityList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion
        #region CustomerAddress

        /// <summary>
        /// Insere os dados de uma CustomerAddress de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do CustomerAddress</param>
        /// <returns></returns>
        public int CustomerAddressInsert(CustomerAddressBE entity)
        {
            // Nine slots for the nine inserted columns. Id is not sent, so the table's definition
            // supplies it.
            MySqlParameter[] param = new MySqlParameter[9];
            string sql = @"Insert into CustomerAddress("
                + @"  CustomerKeyId"
                + @", Address"
                + @", Number"
                + @", Complement"
                + @", Neighborhood"
                + @", City"
                + @", ZipCode"
                + @", Reference"
                + @", DeliveryRegionId"
                + @")values("
                + @"  @p_customerKeyId"
                + @", @p_address"
                + @", @p_number"
                + @", @p_complement"
                + @", @p_neighborhood"
                + @", @p_city"
                + @", @p_zipCode"
                + @", @p_reference"
                + @", @p_deliveryRegionId"
                + @");";

            try
            {

                // The index of each slot does not matter to the SQL, since every placeholder is
                // matched by its name.
                param[0] = new MySqlParameter("@p_customerKeyId", entity.CustomerKeyId); 
                param[1] = new MySqlParameter("@p_address", entity.Address); 
                param[2] = new MySqlParameter("@p_number", entity.Number); 
                param[3] = new MySqlParameter("@p_complement", entity.Complement); 
                param[4] = new MySqlParameter("@p_neighborhood", entity.Neighborhood); 
                param[5] = new MySqlParameter("@p_city", entity.City); 
                param[6] = new MySqlParameter("@p_zipCode", entity.ZipCode); 
                param[7] = new MySqlParameter("@p_reference", entity.Reference); 
                param[8] = new MySqlParameter("@p_deliveryRegionId", entity.DeliveryRegionId); 

                // The provider's integer result is returned unchanged.
                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Atualiza os dados de um CustomerAddress de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do CustomerAddress</param>
        /// <returns></returns>
        public int CustomerAddressUpdate(CustomerAddressBE entity)
        {
            // Ten slots: the nine columns being set plus the Id in the WHERE clause.
            MySqlParameter[] param = new MySqlParameter[10];
            // All nine columns are overwritten, including CustomerKeyId, so an update can move an
            // address to a different customer key. Any property left unset on the entity is
            // written back with its default.
            string sql = @"Update CustomerAddress set "
                + @" CustomerKeyId = @p_customerKeyId"
                + @", Address = @p_address"
                + @", Number = @p_number"
                + @", Complement = @p_complement"
                + @", Neighborhood = @p_neighborhood"
                + @", City = @p_city"
                + @", ZipCode = @p_zipCode"
                + @", Reference = @p_reference"
                + @", DeliveryRegionId = @p_deliveryRegionId"
                + @" Where Id = @p_id ;";

            try
            {

                // @p_id picks the row, while the other nine parameters supply the new column
                // values.
                param[0] = new MySqlParameter("@p_id", entity.Id); 
                param[1] = new MySqlParameter("@p_customerKeyId", entity.CustomerKeyId); 
                param[2] = new MySqlParameter("@p_address", entity.Address); 
                param[3] = new MySqlParameter("@p_number", entity.Number); 
                param[4] = new MySqlParameter("@p_complement", entity.Complement); 
                param[5] = new MySqlParameter("@p_neighborhood", entity.Neighborhood); 
                param[6] = new MySqlParameter("@p_city", entity.City); 
                param[7] = new MySqlParameter("@p_zipCode", entity.ZipCode); 
                param[8] = new MySqlParameter("@p_reference", entity.Reference); 
                param[9] = new MySqlParameter("@p_deliveryRegionId", entity.DeliveryRegionId); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Deleta os dados de um CustomerAddress de acordo com o entity.
        /// </summary>
        /// <param name="entity">Entity com os dados do CustomerAddress</param>
        /// <returns></returns>
        public int CustomerAddressDelete(CustomerAddressBE entity)
        {
            MySqlParameter[] param = new MySqlParameter[1];
            // Removes only the row whose Id matches. No other address for the same customer is
            // touched.
            string sql = @"Delete from CustomerAddress "
                + @"  Where "
                + @"     Id = @p_id;";

            try
            {

                // Only the Id property is read.
                param[0] = new MySqlParameter("@p_id", entity.Id); 

                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Seleciona os dados de um CustomerAddress de acordo com o Id.
        /// </summary>
        /// <param name="Id">Id de busca do CustomerAddressBE</param>
        /// <returns>CustomerAddressBE</returns>
        public CustomerAddressBE CustomerAddressSelect(int Id)
        {
            CustomerAddressBE entity;
            DataRow row;
            MySqlParameter[] param = new MySqlParameter[1];
            // Reads the ten columns that CustomerAddressSelectAll reads, so single and list reads
            // build the same entity shape.
            string sql = @"SELECT "
                + @"   Id"
                + @",CustomerKeyId"
                + @", Address"
                + @", Number"
                + @", Complement"
                + @", Neighborhood"
                + @", City"
                + @", ZipCode"
                + @", Reference"
                + @", DeliveryRegionId"
                + @"  FROM CustomerAddress "
                + @"  WHERE Id = @p_id;";

            try
            {

                // The int Id is bound as a parameter.
                param[0] = new MySqlParameter("@p_id", Id); 

                //Executa o SQL
                row = GetDataRow(sql, param);

                // No match returns null.
                if (row != null)
                {
                    entity = new CustomerAddressBE();
                    if (!row.IsNull("Id"))
                        entity.Id = Convert.ToInt32(row["Id"].ToString());

                    if (!row.IsNull("CustomerKeyId"))
                        entity.CustomerKeyId = row["CustomerKeyId"].ToString();
                
                    if (!row.IsNull("Address"))
                        entity.Address = row["Address"].ToString();
                
                    // Number is stored as an int. A house number with letters, such as "12A",
                    // throws FormatException and fails the read.
                    if (!row.IsNull("Number"))
                        entity.Number = Convert.ToInt32(row["Number"].ToString());
                
                    if (!row.IsNull("Complement"))
                        entity.Complement = row["Complement"].ToString();
                
                    if (!row.IsNull("Neighborhood"))
                        entity.Neighborhood = row["Neighborhood"].ToString();
                
                    if (!row.IsNull("City"))
                        entity.City = row["City"].ToString();
                
                    if (!row.IsNull("ZipCode"))
                        entity.ZipCode = row["ZipCode"].ToString();
                
                    if (!row.IsNull("Reference"))
                        entity.Reference = row["Reference"].ToString();
                
                    // DeliveryRegionId is parsed to an int so it can be matched against
                    // DeliveryRegion.Id.
                    if (!row.IsNull("DeliveryRegionId"))
                        entity.DeliveryRegionId = Convert.ToInt32(row["DeliveryRegionId"].ToString());

                    return entity;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Seleciona todos os registros da tabela de CustomerAddress
        /// </summary>
        /// <returns>Lista com todos os registros CustomerAddressBE</returns>
        public List<CustomerAddressBE> CustomerAddressSelectAll(string WHERE)
        {
        	List<CustomerAddressBE> entityList;
            CustomerAddressBE entity;
            DataRow row;
            DataTable table;
            // WHERE is appended as-is after the table name and must carry its own keyword, as in "
            // WHERE CustomerKeyId = 'K1'". It can also end with an ORDER BY. Null or empty returns
            // every address.
            string sql = @"SELECT "
                + @"   Id"
                + @",CustomerKeyId"
                + @", Address"
                + @", Number"
                + @", Complement"
                + @", Neighborhood"
                + @", City"
                + @", ZipCode"
                + @", Reference"
                + @", DeliveryRegionId"
                + @"  FROM CustomerAddress "
                + WHERE +  @"; ";

            try
            {
                // No parameters are bound, so any value in WHERE must already be a SQL literal.
                table = Db.CurrentDatabase.GetDataTable(sql);
                // A null table yields null, and zero matching rows yield an empty list.
                if (table != null)
                {
                    entityList = new List<CustomerAddressBE>();
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        row = table.Rows[i];
                        if (row != null)
                        {
                            entity = new CustomerAddressBE();            
                            if (!row.IsNull("Id"))
                                entity.Id = Convert.ToInt32(row["Id"].ToString());
                                
                            if (!row.IsNull("CustomerKeyId"))
                                entity.CustomerKeyId = row["CustomerKeyId"].ToString();
                                
                            if (!row.IsNull("Address"))
                                entity.Address = row["Address"].ToString();
                                
                            // The same integer parsing as the single read, so a bad Number fails
                            // the whole list and not just one row.
                            if (!row.IsNull("Number"))
                                entity.Number = Convert.ToInt32(row["Number"].ToString());
                                
                            if (!row.IsNull("Complement"))
                                entity.Complement = row["Complement"].ToString();
                                
                            if (!row.IsNull("Neighborhood"))
                                entity.Neighborhood = row["Neighborhood"].ToString();
                                
                            if (!row.IsNull("City"))
                                entity.City = row["City"].ToString();
                                
                            if (!row.IsNull("ZipCode"))
                                entity.ZipCode = row["ZipCode"].ToString();
                                
                            if (!row.IsNull("Reference"))
                                entity.Reference = row["Reference"].ToString();
                                
                            if (!row.IsNull("DeliveryRegionId"))
                                entity.DeliveryRegionId = Convert.ToInt32(row["DeliveryRegionId"].ToString());

                            // Each non-null row adds one entity, in query order.
                            entityList.Add(entity);
                        }
                    }
                    return entityList;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
        #endregion
        #region Cep

        /// <summary>
        /// Busca o CEP no banco de dados dos correios.
        /// </summary>
        /// <param name="CEP">CEP</param>
        /// <param name="tipo">Variavel Tipo</param>
        /// <param name="logradouro">Variavel logradouro</param>
        /// <param name="bairro">Variavel bairro</param>
        /// <param name="cidade">Variavel cidade</param>
        /// <returns></returns>
        public int FindByCep(int CEP, ref string tipo, ref string logradouro, ref string bairro, ref string cidade)
        {		    
		    // Only one row is read, so when several rows match, the result is whatever GetDataRow
		    // hands back.
		    DataRow row;
		    MySqlParameter[] param = new MySqlParameter[1];
            // Three tables are joined with comma syntax and WHERE conditions. The street joins its
            // locality through loc_nu_sequencial and its neighbourhood through
            // bai_nu_sequencial_ini. These behave as inner joins, so a street missing either
            // partner row is not found at all.
            string sql = @"SELECT "
                + @"   log_logradouro.log_tipo_logradouro, "
                + @"   log_logradouro.log_no as logradouro, "
                + @"   log_bairro.bai_no as bairro, "
                + @"   log_localidade.loc_no as cidade, "
                + @"   log_localidade.ufe_sg as uf, "
                + @"   log_logradouro.cep "
                + @"FROM "
                + @"   log_logradouro, "
                + @"   log_localidade, "
                + @"   log_bairro "
                + @"WHERE "
                + @"   log_logradouro.loc_nu_sequencial = log_localidade.loc_nu_sequencial AND "
                + @"   log_logradouro.bai_nu_sequencial_ini = log_bairro.bai_nu_sequencial AND "
                + @"   log_logradouro.cep = @p_cep;";
		    
		    try
		    {
		        // The int CEP is bound as the only parameter and compared with log_logradouro.cep.
		        param[0] = new MySqlParameter("@p_cep", CEP);

		        //Executa o SQL
		        row = GetDataRow(sql, param);

		        // Returns 1 when a row is found and 0 otherwise. In the 0 case none of the ref
		        // arguments change, so callers should check the return value rather than the
		        // strings.
		        if (row != null)
		        {
		            // Each ref argument is overwritten only when its column is non-null. A null
		            // column leaves the caller's own value in place.
		            if (!row.IsNull("log_tipo_logradouro"))
		                tipo = row["log_tipo_logradouro"].ToString();

		            if (!row.IsNull("logradouro"))
		                logradouro = row["logradouro"].ToString();

		            if (!row.IsNull("bairro"))
		                bairro = row["bairro"].ToString();

		            if (!row.IsNull("cidade"))
		                cidade = row["cidade"].ToString();
		            
		            // The result is 1 even if some of the ref values were left untouched because
		            // their columns were null.
		            return 1;
		        }
		        else
		            return 0;
		        }
		    catch (Exception ex)
		    {
		        Log.Write(ex);
		        // Logged and rethrown, so a lookup error is not mistaken for a "not found" result
		        // of 0.
		        throw ex;
		    }
		}
        #endregion
        #region Countries
        /// <summary>
        /// Funcao para inicializar a tabela de paises.
        /// </summary>
        public void InitializeCountries()
        {
            // Every statement is an insert ignore, so rerunning skips rows whose key already
            // exists instead of failing. All eight inserts go out as one command text.
            string sql = @"
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (33,'FR','FR_FR','France');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (34,'ES','ES_ES','España');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (39,'IT','IT_IT','Italia');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (44,'UK','EN_UK','United Kingdom');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (55,'BR','PT_BR','Brasil');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (258,'MZ','MZ_MZ','Moçambique');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (351,'PT','PT_PT','Portugal');
                insert ignore into XConfigCountries(Id,KeyId,ShortDescription,Description) values (244,'AO','PT_AO','Angola');
                ";
            // There is no try/catch here, so a failure reaches the caller without a Log.Write
            // entry. The command's integer result is discarded.
            ExecuteCommand(sql);
        }

        /// <summary>
        /// Cria os grupos de regras ficais.
        /// </summary>
        /// <param name="taxTypeKeyId"></param>
        /// <param name="regionId"></param>
        public void InitializeTaxGroups(string taxTypeKeyId, int regionId)
        { 
            // Both inserts derive the same key from XConfigTaxes: ShortKey is the first three
            // characters of Description in upper case, followed by Id. For Id 12 and Description
            // "service" this gives "SER12", and TaxCode falls back to "SER" when the tax has none.
            // The second insert ties that same key to the tax type and region, so the two
            // derivations must stay identical. Insert ignore skips rows that already exist.
            string sql = @"
                insert ignore into XConfigTaxesCodes (KeyId, TypeKeyId, Description, TaxCode)
                select
                    concat(ShortKey,Id) as KeyId,
                    '<<TAXTYPE>>' as TypeKeyId,
                    Description,
                    ifnull(TaxCode,ShortKey) as TaxCode
                    from
                    (
                        select
                            Id,
                            ucase(substr(Description,1,3)) as ShortKey,
                            Description,
                            TaxCode
                            from XConfigTaxes
                    ) as TabX;

                insert ignore into XConfigTaxesGroups (TaxCodeKeyId, TaxTypeKeyId, RegionId, TaxId)
                select
                    concat(ShortKey,Id) as TaxCodeKeyId,
                    '<<TAXTYPE>>' as TaxTypeKeyId,
                    <<REGIONID>> as RegionId,
                    Id as TaxId
                    from
                    (
                        select
                            Id,
                            ucase(substr(Description,1,3)) as ShortKey,
                            Description,
                            TaxCode
                            from XConfigTaxes
                    ) as TabX;
                ";
            // The tax type is placed inside the quoted literals after its backslashes and single
            // quotes are doubled. For example, A'B becomes A''B.
            sql = sql.Replace("<<TAXTYPE>>", taxTypeKeyId?.Replace("\\", "\\\\").Replace("'", "''"));
            // regionId is an int, so its text goes in unquoted as a numeric literal. For example,
            // 3 yields "3 as RegionId".
            sql = sql.Replace("<<REGIONID>>", regionId.ToString());

            try
            {
                // Both inserts run as one command. XConfigTaxGroupMakeLinks is called only after
                // that command returns without throwing.
                this.ExecuteCommand(sql);
                this.XConfigTaxGroupMakeLinks();
            }
            catch (Exception ex)
            {
                // The expanded SQL is logged before the exception, so the exact text that failed,
                // with its substitutions, is on record.
                Log.Write(sql);
                Log.Write(ex);
                // The bare throw rethrows the caught exception and keeps its original stack trace.
                throw;
            }
        }

        // SaleZoneAreaObjectConfig
        /// <summary>
        /// Insere os dados de uma SaleZoneAreaObjectConfig de acordo com o entity.
        /// </summary>
        /// <param name="saleZoneAreaObjectConfig">Entity com os dados do SaleZoneAreaObjectConfig</param>
        /// <returns></returns>
        public int SaleZoneAreaObjectConfigInsert(SaleZoneAreaObjectConfigBE saleZoneAreaObjectConfig)
        {
            // There are 23 slots: the Id, twenty XPrinter columns and the two Conta printer ids.
            // Adding a column means growing this array, the column list and the values list
            // together.
            MySqlParameter[] param = new MySqlParameter[23];
            // This is an insert ignore with an explicit Id. If that Id already exists, nothing is
            // inserted and no duplicate-key error is raised, so an existing configuration row is
            // not overwritten by this method.
            string sql = @"Insert ignore into XConfigSaleZonesAreaObjectsConfig("
                + @"    Id,"
                + @"    XPrinter1, XPrinter2, XPrinter3, XPrinter4, XPrinter5, XPrinter6, XPrinter7, XPrinter8, XPrinter9, XPrinter10, "
                + @"    XPrinter11, XPrinter12, XPrinter13, XPrinter14, XPrinter15, XPrinter16, XPrinter17, XPrinter18, XPrinter19, XPrinter20, "
                + @"    SContaPrinterId, FContaPrinterId "
                + @")values("
                + @"    @p_id, "
                + @"    @p_xPrinter1, @p_xPrinter2, @p_xPrinter3, @p_xPrinter4, @p_xPrinter5, @p_xPrinter6, @p_xPrinter7, @p_xPrinter8, @p_xPrinter9, @p_xPrinter10, "
                + @"    @p_xPrinter11, @p_xPrinter12, @p_xPrinter13, @p_xPrinter14, @p_xPrinter15, @p_xPrinter16, @p_xPrinter17, @p_xPrinter18, @p_xPrinter19, @p_xPrinter20, "
                + @"    @p_sContaPrinterId, @p_fContaPrinterId "
                + @");";


            try
            {
                // The caller supplies the Id rather than the database, which is what lets a
                // repeated call meet the existing row and be skipped.
                param[0] = new MySqlParameter("@p_id", saleZoneAreaObjectConfig.Id);

                // Slot n holds XPrinter n for n from 1 to 20. The two Conta printer ids follow in
                // slots 21 and 22.
                param[1] = new MySqlParameter("@p_xPrinter1", saleZoneAreaObjectConfig.XPrinter1);
                param[2] = new MySqlParameter("@p_xPrinter2", saleZoneAreaObjectConfig.XPrinter2);
                param[3] = new MySqlParameter("@p_xPrinter3", saleZoneAreaObjectConfig.XPrinter3);
                param[4] = new MySqlParameter("@p_xPrinter4", saleZoneAreaObjectConfig.XPrinter4);
                param[5] = new MySqlParameter("@p_xPrinter5", saleZoneAreaObjectConfig.XPrinter5);
                param[6] = new MySqlParameter("@p_xPrinter6", saleZoneAreaObjectConfig.XPrinter6);
                param[7] = new MySqlParameter("@p_xPrinter7", saleZoneAreaObjectConfig.XPrinter7);
                param[8] = new MySqlParameter("@p_xPrinter8", saleZoneAreaObjectConfig.XPrinter8);
                param[9] = new MySqlParameter("@p_xPrinter9", saleZoneAreaObjectConfig.XPrinter9);
                param[10] = new MySqlParameter("@p_xPrinter10", saleZoneAreaObjectConfig.XPrinter10);
                param[11] = new MySqlParameter("@p_xPrinter11", saleZoneAreaObjectConfig.XPrinter11);
                param[12] = new MySqlParameter("@p_xPrinter12", saleZoneAreaObjectConfig.XPrinter12);
                param[13] = new MySqlParameter("@p_xPrinter13", saleZoneAreaObjectConfig.XPrinter13);
                param[14] = new MySqlParameter("@p_xPrinter14", saleZoneAreaObjectConfig.XPrinter14);
                param[15] = new MySqlParameter("@p_xPrinter15", saleZoneAreaObjectConfig.XPrinter15);
                param[16] = new MySqlParameter("@p_xPrinter16", saleZoneAreaObjectConfig.XPrinter16);
                param[17] = new MySqlParameter("@p_xPrinter17", saleZoneAreaObjectConfig.XPrinter17);
                param[18] = new MySqlParameter("@p_xPrinter18", saleZoneAreaObjectConfig.XPrinter18);
                param[19] = new MySqlParameter("@p_xPrinter19", saleZoneAreaObjectConfig.XPrinter19);
                param[20] = new MySqlParameter("@p_xPrinter20", saleZoneAreaObjectConfig.XPrinter20);
                param[21] = new MySqlParameter("@p_sContaPrinterId", saleZoneAreaObjectConfig.SContaPrinterId); 
                param[22] = new MySqlParameter("@p_fContaPrinterId", saleZoneAreaObjectConfig.FContaPrinterId); 

                // The provider's integer result is returned unchanged.
                return ExecuteCommand(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // The exception is rethrown with its stack trace after logging, so a failed insert
                // still reaches the caller.
                throw;
            }
        }
        #endregion
    }
}
