/*
 * Turns order body lines into delivery items and forwards delivery item reads and writes to the Db
 * data layer. GetDeliveryItems builds the item list in memory and does not save it. UpdateAllItems
 * and UpdateStatus build SQL text and run it either on a connection the caller passes in or on
 * Db.CurrentDatabase. GetInstance lazily creates one shared object, but the public constructor
 * still allows other instances.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Business
{
    public class DeliveryItemBO
    {
        #region Singleton

        private static DeliveryItemBO _instance;

        public DeliveryItemBO()
        {

        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on later
        /// calls.
        /// </summary>
        public static DeliveryItemBO GetInstance()
        {
            if (_instance == null)
                _instance = new DeliveryItemBO();

            return _instance;
        }

        #endregion

        public int DbInsert(DeliveryItemBE entity)
        {
            return Db.DeliveryItemInsert(entity);
        }

        public int DbUpdate(DeliveryItemBE entity)
        {
            return Db.DeliveryItemUpdate(entity);
        }

        public int DbDelete(DeliveryItemBE entity)
        {
            return Db.DeliveryItemDelete(entity);
        }

        public DeliveryItemBE DbSelect(string entityId)
        {
            return Db.DeliveryItemSelect(entityId);
        }

        public List<DeliveryItemBE> DbSelectAll(string strSelect, string strWhere)
        {
            return Db.DeliveryItemSelectAll(strSelect, strWhere);
        }

        /// <summary>
        /// Moves every row whose DeliveryStatusId is -1 to the given status and production order in
        /// a single statement.
        /// </summary>
        public void UpdateAllItems(int newDeliveryStatusId, int productionOrder, DbUniversal _currentDb = null)
        {
            string strSQL = "UPDATE DeliveryItem SET DeliveryStatusId = " +  newDeliveryStatusId.ToString() + ", ProductionOrder = " + productionOrder.ToString() + " WHERE DeliveryStatusId = -1";

            // A caller that supplies its own connection has the statement run there; otherwise it
            // runs on Db.CurrentDatabase.
            if (_currentDb != null)
                _currentDb.ExecuteCommand(strSQL);
            else
                Db.CurrentDatabase.ExecuteCommand(strSQL);
        }

        /// <summary>
        /// strWhere is appended after the SET clause exactly as given, so the caller must include
        /// the WHERE keyword; an empty string updates every row.
        /// </summary>
        public void UpdateStatus(string newStatus, string strWhere, DbUniversal _currentDb = null)
        {
            // Doubling each single quote keeps newStatus inside its SQL string literal; a null
            // status yields an empty literal.
            string strSQL = "UPDATE DeliveryItem SET Status = '" + newStatus?.Replace("'", "''") + "' " + strWhere;

            if (_currentDb != null)
                _currentDb.ExecuteCommand(strSQL);
            else
                Db.CurrentDatabase.ExecuteCommand(strSQL);
        }

        /// <summary>
        /// Maps each body line, in order, to one new DeliveryItemBE, and throws if the list is
        /// null. An empty list returns an empty list.
        /// </summary>
        public List<DeliveryItemBE> GetDeliveryItems(List<DocumentBodyBE> bodys, int deliveryNumber, int deliveryStatusId)
        {
            if (bodys == null)
                throw new ArgumentNullException("details cannot be null");

            List<DeliveryItemBE> itens = new List<DeliveryItemBE>();

            int sequentialNumber = 1;
            // Both counters start at 1 and advance together, so OrderNumber and GroupNumber are
            // always equal, for example 1, 2, 3 for three lines.
            int groupSequentialNumber = 1;

            foreach (DocumentBodyBE bodyItem in bodys)
            {
                DeliveryItemBE itemBe = new DeliveryItemBE();
                itemBe.DetailGuid = bodyItem.Guid;
                itemBe.ItemKeyId = bodyItem.ItemKeyId;
                itemBe.Price = bodyItem.RetailPrice.ToString();
                itemBe.Description = bodyItem.ItemDescription;
                itemBe.Quantity = bodyItem.Quantity.ToString();
                itemBe.QuantityDecimal = bodyItem.Quantity;
                // "[P]" is the default; the first matching branch below replaces it.
                itemBe.Type = "[P]";
                itemBe.OrderNumber = sequentialNumber;
                itemBe.GroupNumber = groupSequentialNumber;
                itemBe.Status = "P_ENVIADO";
                itemBe.ProductionOrder = deliveryNumber;
                itemBe.DeliveryStatusId = deliveryStatusId;
                // The explicit item types are checked before SortLevel, so a Pizza with SortLevel
                // 3 still gets "[PZ]".
                if (bodyItem.ItemType == Convert.ToInt32(ItemType.ComplementScreen))
                {
                    itemBe.Type = "[O]";
                }
                else if (bodyItem.ItemType == Convert.ToInt32(ItemType.Fractionated))
                {
                    itemBe.Type = "[F]";
                }
                else if (bodyItem.ItemType == Convert.ToInt32(ItemType.Menu))
                {
                    itemBe.Type = "[M]";
                }
                else if (bodyItem.ItemType == Convert.ToInt32(ItemType.Pizza))
                {
                    itemBe.Type = "[PZ]";
                }
                else if (bodyItem.SortLevel > 1 && bodyItem.ItemType != Convert.ToInt32(ItemType.Menu))
                {
                    itemBe.Type = "[MP]";
                }
                else if (bodyItem.SortLevel < 0 && bodyItem.ItemType != Convert.ToInt32(ItemType.Pizza))
                {
                    if (bodyItem.ItemType == Convert.ToInt32(ItemType.Complement))
                        itemBe.Type = "[PC]";
                    else
                        itemBe.Type = "[PP]";
                }
                else if (bodyItem.ItemType == Convert.ToInt32(ItemType.Complement))
                {
                    itemBe.Type = "[C]";
                }

                itens.Add(itemBe);

                sequentialNumber++;
                groupSequentialNumber++;
            }

            return itens;
        }
    }
}
