/*
 * Forwards create, read, update and delete calls for delivery regions to the Db data layer and
 * reads the highest region id straight from the database. GetInstance returns one lazily created
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    public class DeliveryRegionBO
    {
        #region Singleton

        private static DeliveryRegionBO _instance;

        public DeliveryRegionBO()
        {

        }

        public static DeliveryRegionBO GetInstance()
        {
            if (_instance == null)
                _instance = new DeliveryRegionBO();

            return _instance;
        }

        #endregion

        public int DbInsert(DeliveryRegionBE entity)
        {
            return Db.DeliveryRegionInsert(entity);
        }

        public int DbUpdate(DeliveryRegionBE entity)
        {
            return Db.DeliveryRegionUpdate(entity);
        }

        public int DbDelete(DeliveryRegionBE entity)
        {
            return Db.DeliveryRegionDelete(entity);
        }

        public DeliveryRegionBE DbSelect(int entityId)
        {
            return Db.DeliveryRegionSelect(entityId);
        }

        public List<DeliveryRegionBE> DeliveryRegionSelectAll()
        {
            return Db.DeliveryRegionSelectAll();
        }

        /// <summary>
        /// ifnull turns an empty table into 0, so the result is the largest id or 0; a missing row
        /// also gives 0.
        /// </summary>
        public int GetLastId()
        {
            DataRow result = Db.CurrentDatabase.GetDataRow("select ifnull(max(id),0) from DeliveryRegion;");
            if (result != null)
                return Convert.ToInt32(result[0].ToString());
            else
                return 0;
        }
    }
}
