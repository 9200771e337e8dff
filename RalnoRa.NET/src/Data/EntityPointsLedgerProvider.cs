/*
 * Keeps points per document in EntityPointsLedger, keyed by the document Guid as text, and totals
 * them per entity. A document is saved by deleting its old rows and inserting a fresh one, so
 * saving again replaces its entry. Discount documents store their movement negated. Voiding only
 * flags rows, and both totalling queries count only rows where IsDocumentVoid is 0. The
 * GetEntityPoints overloads all lead to one query that also filters by the creation date of the
 * linked document header.
 */
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using RalnoRa.Entities;
using System.Linq;
using RalnoRa.Utils;
using System;

namespace RalnoRa.Data
{
    public class EntityPointsLedgerProvider
    {
        private DbUniversal _currentDb;

        public EntityPointsLedgerProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public EntityPointsLedgerProvider(DbUniversal dbContext)
        {
            _currentDb = dbContext;
        }


        /// <summary>
        /// Replaces the document's entry inside one transaction. The delete always runs, but the
        /// insert runs only when Points is not zero, so a document resaved with 0 points has no
        /// row. On failure the transaction is rolled back and the exception is rethrown.
        /// </summary>
        public void Save(ItemTransactionDocument itemTransaction)
        {
            try
            {
                DbParameter[] delParameters = new DbParameter[1];
                DbParameter[] parameters = new DbParameter[5];

                string delString = "DELETE FROM EntityPointsLedger WHERE DocGuid = @p_docGuid";
                string sqlString = @"INSERT INTO EntityPointsLedger (DocGuid, Points, CheckingAccountFlow, EntityKeyId, IsDocumentVoid) 
                                                    VALUES (@p_docGuid, @p_points, @p_chkAccountFlow, @p_entityKeyId, @p_isDocVoid)";

                delParameters[0] = _currentDb.CreateParameter("@p_docGuid", itemTransaction.Guid.ToString());
                parameters[0] = _currentDb.CreateParameter("@p_docGuid", itemTransaction.Guid.ToString());
                parameters[1] = _currentDb.CreateParameter("@p_points", itemTransaction.Points);
                parameters[2] = _currentDb.CreateParameter("@p_chkAccountFlow", itemTransaction.CheckingAccountFlow);
                parameters[3] = _currentDb.CreateParameter("@p_entityKeyId", itemTransaction.EntityId);
                // Deleted is written to IsDocumentVoid, the column that both totals filter on.
                parameters[4] = _currentDb.CreateParameter("@p_isDocVoid", itemTransaction.Deleted);

                _currentDb.StartTransaction();
                _currentDb.ExecuteCommand(delString, delParameters);                

                if (itemTransaction.Points != 0)
                    _currentDb.ExecuteCommand(sqlString, parameters);

                _currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                _currentDb.RollbackTransaction();
                throw ex;
            }

        }

        /// <summary>
        /// Sets IsDocumentVoid to 1 on every row of the document instead of deleting them. The rows
        /// remain, but the totals skip them. No transaction is opened here.
        /// </summary>
        public void SetVoid(Guid doGuid)
        {
            DbParameter[] parameters = new DbParameter[2];

            string sqlString = "UPDATE EntityPointsLedger SET IsDocumentVoid = @p_isDocVoid WHERE DocGuid = @p_docGuid; ";
            parameters[0] = _currentDb.CreateParameter("@p_docGuid", doGuid.ToString());
            parameters[1] = _currentDb.CreateParameter("@p_isDocVoid", 1);

            _currentDb.ExecuteCommand(sqlString, parameters);
        }


        /// <summary>
        /// PointsMovement is negated, so 50 is stored as -50 and lowers the entity's total by 50.
        /// Unlike the item-transaction save, the row is inserted even when the value is 0.
        /// CheckingAccountFlow is fixed at 0, and the delete and insert run without a transaction
        /// or a catch.
        /// </summary>
        public void Save(PointsDiscountDocument document)
        {
            decimal pointsMovement = document.PointsMovement * -1;
            DbParameter[] delParameters = new DbParameter[1];
            DbParameter[] parameters = new DbParameter[5];

            string delString = "DELETE FROM EntityPointsLedger WHERE DocGuid = @p_docGuid";
            string sqlString = @"INSERT INTO EntityPointsLedger (DocGuid, Points, CheckingAccountFlow, EntityKeyId, IsDocumentVoid) 
                                                    VALUES (@p_docGuid, @p_points, @p_chkAccountFlow, @p_entityKeyId, @p_isDocVoid)";

            delParameters[0] = _currentDb.CreateParameter("@p_docGuid", document.Guid.ToString());
            parameters[0] = _currentDb.CreateParameter("@p_docGuid", document.Guid.ToString());
            parameters[1] = _currentDb.CreateParameter("@p_points", pointsMovement);
            parameters[2] = _currentDb.CreateParameter("@p_chkAccountFlow", 0);
            parameters[3] = _currentDb.CreateParameter("@p_entityKeyId", document.EntityId);
            parameters[4] = _currentDb.CreateParameter("@p_isDocVoid", document.Deleted);

            _currentDb.ExecuteCommand(delString, delParameters);
            _currentDb.ExecuteCommand(sqlString, parameters);

        }

        /// <summary>
        /// Rewrites the existing rows for this Guid with the values Save would insert. If no row
        /// has that Guid, nothing changes and no error is raised.
        /// </summary>
        public void Update(PointsDiscountDocument document)
        {
            decimal pointsMovement = document.PointsMovement * -1;
            DbParameter[] parameters = new DbParameter[5];

            string sqlString = @"UPDATE EntityPointsLedger SET Points = @p_points, CheckingAccountFlow = @p_chkAccountFlow, EntityKeyId = @p_entityKeyId,
                                IsDocumentVoid = @p_isDocVoid WHERE DocGuid = @p_docGuid; ";

            parameters[0] = _currentDb.CreateParameter("@p_docGuid", document.Guid.ToString());
            parameters[1] = _currentDb.CreateParameter("@p_points", pointsMovement);
            parameters[2] = _currentDb.CreateParameter("@p_chkAccountFlow", 0);
            parameters[3] = _currentDb.CreateParameter("@p_entityKeyId", document.EntityId);
            parameters[4] = _currentDb.CreateParameter("@p_isDocVoid", document.Deleted);

            _currentDb.ExecuteCommand(sqlString, parameters);
        }

        /// <summary>
        /// Totals non-void points per entity across all dates. A null table gives an empty
        /// dictionary. A group whose EntityKeyId is null or empty is dropped, and a null sum counts
        /// as 0.
        /// </summary>
        public Dictionary<string, decimal> GetPointsByEntity()
        {
            Dictionary<string, decimal> result = new Dictionary<string, decimal>();
            string sqlString = @"SELECT EntityKeyId, SUM(Points) as TotalPoints FROM entitypointsledger WHERE IsDocumentVoid = 0 
                                GROUP BY EntityKeyId ";

            DataTable dtPoints = _currentDb.GetDataTable(sqlString);
            if (dtPoints != null)
            {
                string entityKeyId = string.Empty;
                decimal points = 0.0m;

                foreach (DataRow row in dtPoints.Rows)
                {
                    // Both values are reset for each row, so a null column cannot carry over the
                    // previous row's value.
                    entityKeyId = string.Empty;
                    points = 0.0m;

                    if (!row.IsNull("EntityKeyId")) entityKeyId = row["EntityKeyId"].ToString();
                    if (!row.IsNull("TotalPoints")) points = StringUtils.StringToDecimal(row["TotalPoints"].ToString());


                    if (!string.IsNullOrEmpty(entityKeyId))
                    {
                        result.Add(entityKeyId, points);
                    }
                }                
            }

            return result;
        }

        /// <summary>
        /// DateTime.Now.Date is midnight today, so documents created at any time today still count.
        /// </summary>
        public decimal GetEntityPoints(Entity entity)
        {
            return GetEntityPoints(entity.KeyId, DateTime.Now.Date);
        }

        public decimal GetEntityPoints(string entityKeyId)
        {
            return GetEntityPoints(entityKeyId, DateTime.Now.Date);
        }

        public decimal GetEntityPoints(Entity entity, DateTime sessionDate)
        {
            return GetEntityPoints(entity.KeyId, sessionDate);
        }

        /// <summary>
        /// Sums non-void points for the entity where the linked document was created on or before
        /// sessionDate. A document created on the session day counts; one created the next day does
        /// not. A row with no matching header has a NULL date, so the comparison is not true and
        /// the row is excluded. ifnull makes an entity with no rows total 0.
        /// </summary>
        public decimal GetEntityPoints(string entityKeyId, DateTime sessionDate)
        {
            decimal result = 0;
            DbParameter[] parameters = new DbParameter[2];
            string sqlString = @"
				select
					ifnull(sum(ld.points),0) as TotalPoints
					from EntityPointsLedger ld
					left join DocumentsHeaders dh on
						ld.docguid = dh.Guid
					where
						IsDocumentVoid = 0 and 
						ld.EntityKeyId = @p_entityKeyId and
						Date(dh.CreationDate) <= @p_sessionDate;
			";

            parameters[0] = _currentDb.CreateParameter("@p_entityKeyId", entityKeyId);
            parameters[1] = _currentDb.CreateParameter("@p_sessionDate", sessionDate);

            DataRow dr = _currentDb.GetDataRow(sqlString, parameters);

            if (dr != null)
            {
                // If the total is null or does not parse, result ends as 0.
                if (!dr.IsNull("TotalPoints")) decimal.TryParse(dr["TotalPoints"].ToString(), out result);
            }

            return result;
        }
    }
}
