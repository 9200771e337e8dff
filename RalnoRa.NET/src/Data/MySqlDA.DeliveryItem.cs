/*
 * Writes DeliveryItem rows using parameterized SQL. Insert, update and delete each build a
 * statement, bind values from a DeliveryItemBE, and pass both to ExecuteCommand, returning the int
 * it reports. Any exception is logged with Log.Write and then thrown again, so callers still see
 * the failure.
 */
using MySqlConnector;
using System;
using System.Data;
using RalnoRa.Utils;
using RalnoRa.Entities;
using System.Collections.Generic;
using Dapper;
using System.Dynamic;
using RalnoRa.Data.MySqlInitialization;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        #region DeliveryItem

        public int DeliveryItemInsert(DeliveryItemBE entity)
        {
            // The column list and the @p_ placeholder list are paired by position. A new column
            // must be added to both lists, and a parameter with the same name must be bound below.
            string nonQuery = "Insert into DeliveryItem" +
                " ( " +
                " ItemKeyId " +
                ",Description" +
                ", Quantity" +
                ", Price" +
                ", Type" +
                ", Status" +
                ", OrderNumber" +
                ", GroupNumber" +
                ", DeliveryStatusId" +
                ", ProductionOrder" +
                ", DetailGuid" +
                " )" +
                "values( " +
                " @p_itemKeyId " +
                ",@p_description" +
                ", @p_quantity" +
                ", @p_price" +
                ", @p_type" +
                ", @p_status" +
                ", @p_orderNumber" +
                ", @p_groupNumber" +
                ", @p_deliveryStatusId" +
                ", @p_productionOrder" +
                ", @p_detailGuid" +
                " );";

            try
            {
                // Each parameter name must match a placeholder exactly. Values reach the driver as
                // parameters and are not spliced into the SQL text.
                List<MySqlParameter> parameters = new List<MySqlParameter>();
                parameters.Add(new MySqlParameter("@p_itemKeyId", entity.ItemKeyId));
                parameters.Add(new MySqlParameter("@p_description", entity.Description));
                parameters.Add(new MySqlParameter("@p_quantity", entity.Quantity));
                parameters.Add(new MySqlParameter("@p_price", entity.Price));
                parameters.Add(new MySqlParameter("@p_type", entity.Type));
                parameters.Add(new MySqlParameter("@p_status", entity.Status));
                parameters.Add(new MySqlParameter("@p_orderNumber", entity.OrderNumber));
                parameters.Add(new MySqlParameter("@p_groupNumber", entity.GroupNumber));
                parameters.Add(new MySqlParameter("@p_deliveryStatusId", entity.DeliveryStatusId));
                parameters.Add(new MySqlParameter("@p_productionOrder", entity.ProductionOrder));
                // DetailGuid is written only here. DeliveryItemUpdate neither sets nor matches it,
                // so it keeps the value given at insert.
                parameters.Add(new MySqlParameter("@p_detailGuid", entity.DetailGuid));
                return ExecuteCommand(nonQuery, parameters.ToArray());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public int DeliveryItemUpdate(DeliveryItemBE entity)
        {
            // The WHERE clause matches ItemKeyId, OrderNumber and DeliveryStatusId, and the SET
            // list assigns those same three parameters, so those columns never change. Only
            // Description, Quantity, Price, Type, Status, GroupNumber and ProductionOrder are
            // rewritten. If no row has that combination, nothing changes.
            string nonQuery = "Update DeliveryItem set " +
                "  ItemKeyId = @p_itemKeyId" +
                ",Description = @p_description" +
                ", Quantity = @p_quantity" +
                ", Price = @p_price" +
                ",  Type = @p_type" +
                ", Status = @p_status" +
                ", OrderNumber = @p_orderNumber" +
                ", GroupNumber = @p_groupNumber" +
                ", DeliveryStatusId = @p_deliveryStatusId" +
                ", ProductionOrder = @p_productionOrder" +
                " Where ItemKeyId = @p_itemKeyId and OrderNumber = @p_orderNumber and DeliveryStatusId = @p_deliveryStatusId" +
                " ;";

            try
            {
                // @p_itemKeyId, @p_orderNumber and @p_deliveryStatusId each appear twice in the
                // statement, in SET and in WHERE. One parameter per name serves both places.
                List<MySqlParameter> parameters = new List<MySqlParameter>();
                parameters.Add(new MySqlParameter("@p_itemKeyId", entity.ItemKeyId));
                parameters.Add(new MySqlParameter("@p_description", entity.Description));
                parameters.Add(new MySqlParameter("@p_quantity", entity.Quantity));
                parameters.Add(new MySqlParameter("@p_price", entity.Price));
                parameters.Add(new MySqlParameter("@p_type", entity.Type));
                parameters.Add(new MySqlParameter("@p_status", entity.Status));
                parameters.Add(new MySqlParameter("@p_orderNumber", entity.OrderNumber));
                parameters.Add(new MySqlParameter("@p_groupNumber", entity.GroupNumber));
                parameters.Add(new MySqlParameter("@p_deliveryStatusId", entity.DeliveryStatusId));
                parameters.Add(new MySqlParameter("@p_productionOrder", entity.ProductionOrder));
                return ExecuteCommand(nonQuery, parameters.ToArray());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        public int DeliveryItemDelete(DeliveryItemBE entity)
        {
            // Only ItemKeyId is matched, so every row for that item is removed whatever its
            // OrderNumber or DeliveryStatusId. The other fields of the entity are ignored.
            string nonQuery = "Delete from DeliveryItem where ItemKeyId = @p_itemKeyId;";

            try
            {

                MySqlParameter[] parameters = new MySqlParameter[1];
                // The key is bound as DbType.String. Insert and update use the (name, value)
                // constructor, which lets the value decide the parameter type.
                parameters[0] = new MySqlParameter("@p_itemKeyId", System.Data.DbType.String);
                parameters[0].Value = entity.ItemKeyId;

                return ExecuteCommand(nonQuery, parameters);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        #endregion DeliveryItem
    }
}
