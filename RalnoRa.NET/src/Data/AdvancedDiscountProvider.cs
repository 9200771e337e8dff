/*
 * Maps rows of the advanceddiscount table to AdvancedDiscount entities and back, through a
 * DbUniversal connection fixed when the provider is constructed. Get and GetAll select the same
 * fifteen columns and hand each DataRow to GetFromDataRow, which picks a default for every NULL
 * column and turns JSON text back into a terminal array, a discount template object and a filter
 * tree. Save routes to Insert or Update from the caller's isNew flag, and both bind the same
 * fifteen parameters, serializing IncludedTerminals, Object and TargetObject to JSON. Delete, Get
 * and the write paths log any exception and rethrow it, while GetAll has no handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class AdvancedDiscountProvider : IEntityProvider<AdvancedDiscount>, IEntityProvider<AdvancedDiscount, string>
    {
        /// <summary>
        /// Connection used by every query in this class; it is set once by a constructor and never
        /// reassigned.
        /// </summary>
        DbUniversal _currentDb;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvancedDiscountProvider()
        {
            // Takes whatever Db.CurrentDatabase is at construction time, so later changes to the
            // current database do not affect this instance.
            this._currentDb = Db.CurrentDatabase;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvancedDiscountProvider(DbUniversal context)
        {
            // The given context is stored as passed, with no null check.
            this._currentDb = context;
        }

        /// <summary>
        /// Deletes by Entity.Id alone. Returns true whenever the command runs without throwing,
        /// even if no row matched, because the result of ExecuteCommand is not inspected.
        /// </summary>
        public bool Delete(AdvancedDiscount Entity)
        {
            DbParameter[] arParam = new DbParameter[1];
            string sql = @"DELETE FROM advanceddiscount  WHERE  Id = @p_guid;";
            try
            {
                // Entity.Id is read inside the try, so a null entity is logged and rethrown like a
                // database error.
                arParam[0] = _currentDb.CreateParameter("@p_guid", Entity.Id);
                _currentDb.ExecuteCommand(sql, arParam);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The key arrives as text and is bound as a parameter as is; it is not parsed into a Guid
        /// here.
        /// </summary>
        public AdvancedDiscount Get(string id)
        {
            DataRow dr;
            DbParameter[] arParam = new DbParameter[1];
            // The Id column is selected, so the entity returned carries its stored Guid.
            string sql = @"Select        Id, Active, Description, IncludedTerminals, DiscountOrder,       Cumulative, StartDate, EndDate, Target,       HasPreCompiledObject, PreCompiledObjectType, Object, AppliedTo,        WeekDaysAvailability, TargetObject     From advanceddiscount    Where        Id = @p_guid;";
            try
            {
                arParam[0] = _currentDb.CreateParameter("@p_guid", id);
                dr = _currentDb.GetDataRow(sql, arParam);

                // If no row comes back and dr is null, GetFromDataRow returns null, so callers
                // must allow for a null result.
                return GetFromDataRow(dr);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Rows are sorted by the database, so a row with NULL DiscountOrder is placed by the
        /// database's NULL ordering, even though it maps to int.MaxValue below. Errors from the
        /// query or the mapping reach the caller unlogged.
        /// </summary>
        public List<AdvancedDiscount> GetAll()
        {
            AdvancedDiscount entity;
            List<AdvancedDiscount> result = new List<AdvancedDiscount>();
            string sql = @"SELECT Id, Active, Description, IncludedTerminals, DiscountOrder,      Cumulative, StartDate, EndDate, Target,      HasPreCompiledObject, PreCompiledObjectType, Object, AppliedTo, WeekDaysAvailability, TargetObject FROM advanceddiscount ORDER BY DiscountOrder ASC;";
            DataTable dt = _currentDb.GetDataTable(sql);

            // A null table yields an empty list, so the method never returns null.
            if (dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    entity = GetFromDataRow(dt.Rows[i]);
                    if (entity != null)
                        result.Add(entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Fills every property from the row, choosing a default when a column is NULL. Apart from
        /// Id, each column is read with DataRow.IsNull, which throws if the column is not in the
        /// row, so queries feeding this method must select those columns.
        /// </summary>
        private AdvancedDiscount GetFromDataRow(DataRow dr)
        {
            if (dr != null)
            {
                var entity = new AdvancedDiscount();

                // Only Id is checked with IsNullOrNotExists, so a query that omits that column
                // still works, while the other columns are always selected.
                if (!dr.IsNullOrNotExists("Id"))
                {
                    // The Guid constructor throws FormatException for text that is not a GUID, and
                    // nothing here catches it.
                    entity.Id = new System.Guid(dr["Id"].ToString());
                }


                if (!dr.IsNull("Active"))
                {
                    entity.Active = DbUtil.GetBoolean(dr["Active"]);
                }
                else
                {
                    entity.Active = false;
                }


                if (!dr.IsNull("Description"))
                {
                    entity.Description = dr["Description"].ToString();
                }
                else
                {
                    entity.Description = "";
                }


                if (!dr.IsNull("IncludedTerminals"))
                {
                    // The column holds a JSON array; for example the text [1,3] becomes new int[]
                    // { 1, 3 }. Stored text of null would yield a null array, unlike the empty
                    // array used for a NULL column.
                    entity.IncludedTerminals = Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(dr["IncludedTerminals"].ToString());
                }
                else
                {
                    entity.IncludedTerminals = new int[] { };
                }


                if (!dr.IsNull("DiscountOrder"))
                {
                    entity.Order = System.Convert.ToInt32(dr["DiscountOrder"].ToString());
                }
                else
                {
                    // A NULL order becomes int.MaxValue, so in any comparison by Order it falls
                    // after every stored value.
                    entity.Order = int.MaxValue;
                }


                if (!dr.IsNull("Cumulative"))
                {
                    entity.Cumulative = DbUtil.GetBoolean(dr["Cumulative"]);
                }
                else
                {
                    entity.Cumulative = false;
                }


                if (!dr.IsNull("StartDate"))
                {
                    // The value goes through ToString and Convert.ToDateTime, so the round trip
                    // depends on the text parsing under the current culture.
                    entity.StartDate = System.Convert.ToDateTime(dr["StartDate"].ToString());
                }
                else
                {
                    // A NULL StartDate becomes DateTime.MinValue and a NULL EndDate
                    // DateTime.MaxValue, leaving that side of the date range open.
                    entity.StartDate = System.DateTime.MinValue;
                }


                if (!dr.IsNull("EndDate"))
                {
                    entity.EndDate = System.Convert.ToDateTime(dr["EndDate"].ToString());
                }
                else
                {
                    entity.EndDate = System.DateTime.MaxValue;
                }


                if (!dr.IsNull("Target"))
                {
                    entity.Target = dr["Target"].ToString();
                }
                else
                {
                    // Target stays null for a NULL column, unlike Description, which gets an empty
                    // string.
                    entity.Target = null;
                }


                if (!dr.IsNull("HasPreCompiledObject"))
                {
                    entity.HasPreCompiledObject = DbUtil.GetBoolean(dr["HasPreCompiledObject"]);
                }
                else
                {
                    entity.HasPreCompiledObject = false;
                }


                if (!dr.IsNull("PreCompiledObjectType"))
                {
                    entity.PreCompiledObjectType = dr["PreCompiledObjectType"].ToString();
                }
                else
                {
                    entity.PreCompiledObjectType = string.Empty;
                }


                // Object stays null unless the column is non-NULL, PreCompiledObjectType is
                // non-empty, a type is found and the JSON deserializes; every other path leaves it
                // null.
                entity.Object = null;
                if (!dr.IsNull("Object"))
                {
                    if (!string.IsNullOrEmpty(entity.PreCompiledObjectType))
                    {
                        try
                        {
                            // The single-argument Type.GetType returns null instead of throwing
                            // when the name cannot be resolved, which triggers the template
                            // search. That search matches Type.ToString(), the full type name
                            // without assembly, such as Namespace.ClassName.
                            var type = Type.GetType(entity.PreCompiledObjectType);
                            if (type == null)
                            {
                                // Let's search the object in all DiscountTemplates
                                type = (from x in Business.AdvancedDiscountManager.DiscountTemplates
                                        where x.ToString() == entity.PreCompiledObjectType
                                        select x).FirstOrDefault();
                            }

                            if (type != null)
                            {
                                // Deserializes into the resolved type and then casts; a type that
                                // does not implement IDiscountObjectTemplate raises
                                // InvalidCastException, caught below.
                                entity.Object = (IDiscountObjectTemplate)Newtonsoft.Json.JsonConvert.DeserializeObject(dr["Object"].ToString(), type);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is logged and swallowed, so the row still loads with
                            // Object left null.
                            Log.Write(ex);
                        }
                    }
                }


                if (!dr.IsNull("AppliedTo"))
                {
                    // Parsed through text and cast; the cast accepts any integer, so a number
                    // outside the enum's named members passes through unchanged.
                    entity.AppliedTo = (AdvancedDiscount.AppliesTo)System.Convert.ToInt32(dr["AppliedTo"].ToString());
                }
                else
                {
                    entity.AppliedTo = AdvancedDiscount.AppliesTo.Document;
                }


                if (!dr.IsNull("WeekDaysAvailability"))
                {
                    entity.WeekDaysAvailability = (WeekDay)System.Convert.ToInt32(dr["WeekDaysAvailability"]);
                }
                else
                {
                    // A NULL column gives the enum's zero value.
                    entity.WeekDaysAvailability = 0;
                }


                if (!dr.IsNull("TargetObject"))
                {
                    // New settings are built for each row. Insert and Update serialize
                    // TargetObject without these converters, so enums are written as numbers,
                    // which StringEnumConverter also accepts when reading.
                    JsonSerializerSettings settings = new JsonSerializerSettings();
                    settings.Converters.Add(new StringEnumConverter());
                    settings.Converters.Add(new FilterCriteriaGroupConverter());

                    entity.TargetObject = JsonConvert.DeserializeObject<FilterCriteriaGroup>(dr["TargetObject"].ToString(), settings);
                }
                else
                {
                    entity.TargetObject = null;
                }


                return entity;
            }

            return null;
        }

        /// <summary>
        /// The isNew flag alone chooses between INSERT and UPDATE, with no lookup of existing rows;
        /// an Update that matches no Id still returns true.
        /// </summary>
        public bool Save(AdvancedDiscount Entity, bool isNew)
        {
            try
            {
                if (isNew)
                {
                    Insert(Entity);
                }
                else
                {
                    Update(Entity);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Insert and Update log before rethrowing, so a failed write is logged twice, once
                // there and once here.
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The Id is taken from the caller, not generated, so it must be set before Save is called
        /// with isNew true.
        /// </summary>
        private void Insert(AdvancedDiscount discount)
        {
            DbParameter[] arParam = new DbParameter[15];
            string sql = @"insert into advanceddiscount
                (
                    Id, Active, Description, IncludedTerminals, DiscountOrder,
                    Cumulative, StartDate, EndDate, Target,
                    HasPreCompiledObject, PreCompiledObjectType, Object, AppliedTo,
                    WeekDaysAvailability, TargetObject
                )
                values
                (
                    @p_id, @p_active, @p_description, @p_includedterminals, @p_order,
                    @p_cumulative, @p_startdate, @p_enddate, @p_target,
                    @p_hasprecompiledobject, @p_precompiledobjecttype, @p_object, @p_appliedTo,
                    @p_weekDaysAvailability, @p_targetObject
                )";

            try
            {
                arParam[0] = _currentDb.CreateParameter("@p_id", discount.Id);
                arParam[1] = _currentDb.CreateParameter("@p_active", discount.Active);
                arParam[2] = _currentDb.CreateParameter("@p_description", discount.Description);
                // Serialized JSON is the form GetFromDataRow reads back. A null Object or
                // TargetObject is written as the text null, which reads back as a null property
                // rather than a NULL column.
                arParam[3] = _currentDb.CreateParameter("@p_includedterminals", JsonConvert.SerializeObject(discount.IncludedTerminals));
                arParam[4] = _currentDb.CreateParameter("@p_order", discount.Order);
                arParam[5] = _currentDb.CreateParameter("@p_cumulative", discount.Cumulative);
                arParam[6] = _currentDb.CreateParameter("@p_startdate", discount.StartDate);
                arParam[7] = _currentDb.CreateParameter("@p_enddate", discount.EndDate);
                arParam[8] = _currentDb.CreateParameter("@p_target", discount.Target);
                arParam[9] = _currentDb.CreateParameter("@p_hasprecompiledobject", discount.HasPreCompiledObject);
                arParam[10] = _currentDb.CreateParameter("@p_precompiledobjecttype", discount.PreCompiledObjectType);
                // Only the object's data is stored as JSON; its type name goes separately in
                // PreCompiledObjectType, which GetFromDataRow needs to choose the type to
                // deserialize into.
                arParam[11] = _currentDb.CreateParameter("@p_object", JsonConvert.SerializeObject(discount.Object));
                arParam[12] = _currentDb.CreateParameter("@p_appliedTo", discount.AppliedTo);
                arParam[13] = _currentDb.CreateParameter("@p_weekDaysAvailability", discount.WeekDaysAvailability);
                arParam[14] = _currentDb.CreateParameter("@p_targetObject", JsonConvert.SerializeObject(discount.TargetObject));

                _currentDb.ExecuteCommand(sql, arParam);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites every column except Id, matched on Id. It uses the same parameter names as
        /// Insert, so a column added to one statement must be added to the other and to
        /// GetFromDataRow.
        /// </summary>
        private void Update(AdvancedDiscount discount)
        {
            DbParameter[] arParam = new DbParameter[15];
            string sql = @"update advanceddiscount
                  set
			        Active = @p_active, Description = @p_description, IncludedTerminals = @p_includedterminals, DiscountOrder = @p_order,
                    Cumulative = @p_cumulative, StartDate = @p_startdate, EndDate = @p_enddate, Target = @p_target,
                    HasPreCompiledObject = @p_hasprecompiledobject, PreCompiledObjectType = @p_precompiledobjecttype, Object = @p_object,
                    AppliedTo = @p_appliedTo, WeekDaysAvailability = @p_weekDaysAvailability, TargetObject = @p_targetObject
                  Where Id = @p_id ;";

            try
            {
                arParam[0] = _currentDb.CreateParameter("@p_id", discount.Id);
                arParam[1] = _currentDb.CreateParameter("@p_active", discount.Active);
                arParam[2] = _currentDb.CreateParameter("@p_description", discount.Description);
                arParam[3] = _currentDb.CreateParameter("@p_includedterminals", JsonConvert.SerializeObject(discount.IncludedTerminals));
                arParam[4] = _currentDb.CreateParameter("@p_order", discount.Order);
                arParam[5] = _currentDb.CreateParameter("@p_cumulative", discount.Cumulative);
                arParam[6] = _currentDb.CreateParameter("@p_startdate", discount.StartDate);
                arParam[7] = _currentDb.CreateParameter("@p_enddate", discount.EndDate);
                arParam[8] = _currentDb.CreateParameter("@p_target", discount.Target);
                arParam[9] = _currentDb.CreateParameter("@p_hasprecompiledobject", discount.HasPreCompiledObject);
                arParam[10] = _currentDb.CreateParameter("@p_precompiledobjecttype", discount.PreCompiledObjectType);
                arParam[11] = _currentDb.CreateParameter("@p_object", JsonConvert.SerializeObject(discount.Object));
                arParam[12] = _currentDb.CreateParameter("@p_appliedTo", discount.AppliedTo);
                arParam[13] = _currentDb.CreateParameter("@p_weekDaysAvailability", (int)discount.WeekDaysAvailability);
                arParam[14] = _currentDb.CreateParameter("@p_targetObject", JsonConvert.SerializeObject(discount.TargetObject));

                _currentDb.ExecuteCommand(sql, arParam);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw ex;
            }
        }
    }
}
