/*
 * Records each cash drawer opening as a row in the drawercontrol table and reports how often
 * drawers were opened in a session. A row carries the terminal, the user, the session date and the
 * machine clock time of the opening. PerformDrawerOpen builds such a row and hands it to Save.
 * GetCountersFromSession counts the rows for a session day per terminal and user. Each database
 * call logs an exception before throwing it again, so callers still see every failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using System.Data.Common;

namespace RalnoRa.Data
{
    /// <summary>
    /// DrawerControlProvider class.
    /// </summary>
    public class DrawerControlProvider : IEntityProvider<DrawerControlBE>, IEntityProvider<DrawerControlBE, string>
    {
        #region Varible declaration.
        private DbUniversal _currentDb;
        #endregion

        #region Constructors.
        public DrawerControlProvider()
        {
            _currentDb = Db.CurrentDatabase;
        }

        public DrawerControlProvider(DbUniversal context)
        {
            _currentDb = context;
        }
        #endregion

        /// <summary>
        /// Only the Id of the entity is used.
        /// </summary>
        public bool Delete(DrawerControlBE Entity)
        {
            try
            {
                DbParameter[] param = new DbParameter[1];
                param[0] = _currentDb.CreateParameter("@p_id", Entity.Id);
                _currentDb.ExecuteCommand("delete from drawercontrol where id=@p_id;", param);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Fill and Get by string key are not supported and throw NotSupportedException on every
        /// call.
        /// </summary>
        public void Fill(DrawerControlBE Entity)
        {
            throw new NotSupportedException();
        }

        public DrawerControlBE Get(string KeyId)
        {
            throw new NotSupportedException();
        }

        public List<DrawerControlBE> GetAll()
        {
            try
            {
                List<DrawerControlBE> list = new List<DrawerControlBE>();
                DrawerControlBE dc = null;
                // Rows come back with the highest id first. A null in any of the five columns
                // makes the conversion throw, which is logged and rethrown.
                DataTable dt = _currentDb.GetDataTable("select * from drawercontrol order by id desc;");
                for(int i = 0; i < dt.Rows.Count; i++)
                {
                    dc = new DrawerControlBE();
                    dc.Id = Convert.ToInt32(dt.Rows[i]["Id"].ToString());
                    dc.TerminalId = Convert.ToInt32(dt.Rows[i]["TerminalId"].ToString());
                    dc.UserId = Convert.ToInt32(dt.Rows[i]["UserId"].ToString());
                    dc.SessionDate = Convert.ToDateTime(dt.Rows[i]["SessionDate"]);
                    dc.OsDate = Convert.ToDateTime(dt.Rows[i]["OsDate"]);
                    list.Add(dc);
                }

                return list;
            }
            catch(Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The statement is always an insert of terminal, user, session date and OS date. The Id
        /// column is not part of it.
        /// </summary>
        public bool Save(DrawerControlBE Entity, bool isNew)
        {
            try
            {
                DbParameter[] param = new DbParameter[4];
                param[0] = _currentDb.CreateParameter("@p_terminalId", Entity.TerminalId);
                param[1] = _currentDb.CreateParameter("@p_userId", Entity.UserId);
                param[2] = _currentDb.CreateParameter("@p_sessionDate", Entity.SessionDate);
                param[3] = _currentDb.CreateParameter("@p_osDate", Entity.OsDate);
                _currentDb.ExecuteCommand(@"insert into drawercontrol (terminalId, userId, sessiondate, osdate)
                    values (@p_terminalId, @p_userId, @p_sessionDate, @p_osDate);", param);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The {0} placeholder takes an extra filter chosen by tipoFecho. CDIAEMPR limits the count
        /// to user fdiaParameter, and CDIATERMINAL limits it to terminal fdiaParameter. Any other
        /// value counts all rows. For example, CDIATERMINAL with 3 returns one row per user who
        /// opened drawer 3 that day, with numberOfOpenings as that user's row count. date() on both
        /// sides ignores the time of day. A terminal or user with no match in the joined tables
        /// gets an empty name.
        /// </summary>
        public DataTable GetCountersFromSession(DateTime sessionDate, TipoFecho tipoFecho, int fdiaParameter)
        {
            try
            {
                DbParameter[] param = new DbParameter[2];
                param[0] = _currentDb.CreateParameter("@p_sessionDate", sessionDate);
                // The parameter is bound even when the default case adds no filter that uses it.
                param[1] = _currentDb.CreateParameter("@p_fdiaParameter", fdiaParameter);
                string sql = @"

					select
					    dc.terminalId,
					    ifnull(t.description,'') as terminalname,
					    dc.userId,
					    ifnull(u.name,'') as username,
					    count(dc.id) as numberOfOpenings
					    from DrawerControl dc
					    left join xconfigterminals t on
					        dc.terminalid = t.id
					    left join users u on
					        dc.userId = u.id
					    where
					        date(dc.sessiondate) = date(@p_sessionDate) {0}
					    group by dc.TerminalId, dc.UserId;
    
                ";
                switch (tipoFecho)
                {
                    case TipoFecho.CDIAEMPR:
                        sql = string.Format(sql, " and dc.UserId = @p_fdiaParameter ");
                        break;
                    case TipoFecho.CDIATERMINAL:
                        sql = string.Format(sql, " and dc.terminalid = @p_fdiaParameter ");
                        break;
                    default:
                        sql = string.Format(sql, "");
                        break;

                }
                return _currentDb.GetDataTable(sql, param);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Records the opening of a drawer.
        /// </summary>
        public void PerformDrawerOpen(int terminalId, int userId, DateTime sessionDate, bool ignoreErrors)
        {
            DrawerControlBE dc = new DrawerControlBE();
            dc.TerminalId = terminalId;
            dc.UserId = userId;
            dc.SessionDate = sessionDate;
            // OsDate is taken from the local clock at the moment of the call, while SessionDate is
            // whatever business date the caller passes.
            dc.OsDate = DateTime.Now;

            try
            {
                this.Save(dc, true);
            }
            catch (Exception)
            {
                // Save has already logged the exception before it reaches here. With ignoreErrors
                // set, a failed insert is lost silently apart from that log entry.
                if (!ignoreErrors)
                {
                    throw;
                }
            }
        }
    }
}
