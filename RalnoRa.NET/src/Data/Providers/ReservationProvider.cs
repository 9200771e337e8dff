/*
 * Maps rows of the Reservations table to ReservationBE objects and back through one DbUniversal
 * instance fixed at construction. Reads pass each row through GetFromDataRow, and Insert and
 * Update take their parameters from GetParameters, whose names have to match the placeholders in
 * those statements; Delete builds its own single parameter. Get, Delete, Insert and Update log and
 * rethrow failures, while both GetAll overloads log and return null. Save sends an entity to
 * Insert or Update according to isNew.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data.Providers
{
    public class ReservationProvider : IEntityProvider<ReservationBE>
    {
        private readonly DbUniversal _currentDb;
        /// <summary>
        /// this function is used for using Db.CurrentDatabase
        /// </summary>
        public ReservationProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Use this constructor to indicate the database you are working on
        /// </summary>
        /// <param name="currentDb">database pass on as parameter, this is used when we want to use transactions</param>
        public ReservationProvider(DbUniversal currentDb)
        {
            _currentDb = currentDb;
        }

        private IDbDataParameter[] GetParameters(ReservationBE item)
        {
            IDbDataParameter[] parameters =
                {
                     _currentDb.CreateParameter("@p_id", item.Id),
                     _currentDb.CreateParameter("@p_date", item.Date),
                     _currentDb.CreateParameter("@p_startHour", item.StartHour),
                     _currentDb.CreateParameter("@p_endHour", item.EndHour),
                     _currentDb.CreateParameter("@p_tableId", item.TableNumber),
                     _currentDb.CreateParameter("@p_numberOfPersons", item.NumberOfPersons),
                     _currentDb.CreateParameter("@p_obs", item.Observations),
                     _currentDb.CreateParameter("@p_customerId", item.Customer)
                            };
            return parameters;
        }

        public ReservationBE Get(string KeyId)
        {
            // A non-numeric key throws FormatException from Convert.ToInt32 and a null key becomes
            // 0, before any query runs.
            return Get(Convert.ToInt32(KeyId));
        }

        public ReservationBE Get(int id)
        {
            IDbDataParameter[] parameters =
                {
                    _currentDb.CreateParameter("@p_id", id)
                            };
            // The column list must include all eight names GetFromDataRow tests, since
            // DataRow.IsNull throws for a column absent from the result.
            const string sql = @"Select 
        Id, Date, StartHour, EndHour, TableId, NumberOfPersons, Obs, CustomerId
    From Reservations
    Where
        Id = @p_id;";

            try
            {

                DataRow dr = _currentDb.GetDataRow(sql, parameters);
                if (dr == null)
                {
                    return null;
                }

                ReservationBE item = GetFromDataRow(dr);
                // The requested id is written over whatever the mapping read, so the returned
                // entity's Id equals the argument.
                item.Id = id;
                return item;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Each non-NULL value is turned into its string form and then converted, so dates and
        /// times are parsed back with the current culture's formats and numeric columns must hold
        /// text Convert.ToInt32 accepts; NULL columns leave the property at its default.
        /// </summary>
        private static ReservationBE GetFromDataRow(DataRow dr)
        {
            var item = new ReservationBE();
            if (dr.IsNull("Id") == false)
            {
                item.Id = Convert.ToInt32(dr["Id"].ToString());
            }
            if (dr.IsNull("Date") == false)
            {
                item.Date = Convert.ToDateTime(dr["Date"].ToString());
            }
            if (dr.IsNull("StartHour") == false)
            {
                item.StartHour = Convert.ToDateTime(dr["StartHour"].ToString());
            }
            if (dr.IsNull("EndHour") == false)
            {
                item.EndHour = Convert.ToDateTime(dr["EndHour"].ToString());
            }
            if (dr.IsNull("TableId") == false)
            {
                item.TableNumber = Convert.ToInt32(dr["TableId"].ToString());
            }
            if (dr.IsNull("NumberOfPersons") == false)
            {
                item.NumberOfPersons = Convert.ToInt32(dr["NumberOfPersons"].ToString());
            }
            if (dr.IsNull("Obs") == false)
            {
                item.Observations = (dr["Obs"].ToString());
            }
            if (dr.IsNull("CustomerId") == false)
            {
                item.Customer = Convert.ToInt32(dr["CustomerId"].ToString());
            }

            return item;
        }

        public List<ReservationBE> GetAll()
        {
            try
            {
                // A null table returns this empty list, while an exception returns null, so
                // callers see either outcome when nothing is loaded.
                var listItem = new List<ReservationBE>();
                DataTable dtbl = _currentDb.GetDataTable(@"select * from Reservations order by id;");

                if (dtbl == null)
                {
                    return listItem;
                }

                for (int i = 0; i < (dtbl.Rows.Count); i++)
                {
                    var item = GetFromDataRow(dtbl.Rows[i]);
                    listItem.Add(item);
                }

                return listItem;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public List<ReservationBE> GetAll(DateTime reservationDate)
        {
            try
            {
                var result = new List<ReservationBE>();
                // Passing reservationDate.Date drops the time part, so a value at 18:30 matches
                // the whole day; Date(`Date`) does the same on the column side, with backticks
                // quoting the column that shares the function's name.
                IDbDataParameter[] parameters = { _currentDb.CreateParameter("@p_date", reservationDate.Date) };

                DataTable dtbl = _currentDb.GetDataTable(@"select * from Reservations where Date(`Date`) = @p_date order by id;", parameters);

                if (dtbl == null)
                {
                    return result;
                }

                for (int i = 0; i < (dtbl.Rows.Count); i++)
                {
                    var item = GetFromDataRow(dtbl.Rows[i]);
                    result.Add(item);
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return null;
            }
        }

        public bool Delete(ReservationBE Entity)
        {
            // Only the Id is sent; a reservation already deleted affects no rows and gives false.
            IDbDataParameter[] parameters = 
            {
                _currentDb.CreateParameter("@p_id", Entity.Id)
            };
            const string SQL = @"Delete from Reservations
    Where
        Id = @p_id;";
            try
            {
                return _currentDb.ExecuteCommand(SQL, parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public bool Save(ReservationBE Entity, bool isNew)
        {
            if (isNew == false)
            {
                return Update(Entity);
            }
            return Insert(Entity);
        }

        public bool Insert(ReservationBE item)
        {
            IDbDataParameter[] parameters = GetParameters(item);
            // Id is left out of the column list, so the database supplies it, and @p_id from
            // GetParameters is passed but not referenced.
            const string SQL = @"Insert into Reservations(
    Date,
    StartHour,
    EndHour,
    TableId,
    NumberOfPersons,
    Obs,
    CustomerId)
values(
    @p_date,
    @p_startHour,
    @p_endHour,
    @p_tableId,
    @p_numberOfPersons,
    @p_obs,
    @p_customerId);";
            try
            {
                return _currentDb.ExecuteCommand(SQL, parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public bool Update(ReservationBE item)
        {
            IDbDataParameter[] parameters = GetParameters(item);

            // Id is set to the same value it is matched on, so the row keeps its key; every other
            // column takes the entity's current values, defaults included.
            const string SQL = @"Update Reservations
    Set 
        Id = @p_id,
        Date = @p_date,
        StartHour = @p_startHour,
        EndHour = @p_endHour,
        TableId = @p_tableId,
        NumberOfPersons = @p_numberOfPersons,
        Obs = @p_obs,
        CustomerId = @p_customerId
    Where 
        Id = @p_id;";

            try
            {
                return _currentDb.ExecuteCommand(SQL, parameters) > 0;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public void Fill(ReservationBE Entity)
        {
            // Always throws NotSupportedException; reservations are loaded with Get or the GetAll
            // overloads instead.
            throw new NotSupportedException();
        }
    }
}
