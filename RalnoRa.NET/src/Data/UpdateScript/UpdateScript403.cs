/*
 * Rewrites saved dynamic grid field settings as per-user records at version 403. Both engines run
 * the same steps. The employee list is loaded first. Then every DGF_ config row other than
 * DGF_DynamicReport is read, deleted inside a transaction and rebuilt through the report type its
 * Id names. Each rebuilt config is saved field by field through the shared provider for the user
 * in its SecondaryId. An exception rolls the transaction back and is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using RalnoRa.Entities;
using RalnoRa.Utils;
namespace RalnoRa.Data.UpdateScript
{
    class UpdateScript403 : IUpdateScript
    {
        DynamicGridFieldsConfigProvider _provider = new DynamicGridFieldsConfigProvider();
        public int Version => 403;

        public void ExecuteMySQL(MySqlDA mySqlDA)
        {
            UpgradeDynamicGridFieldsConfiguration(mySqlDA);
        }

        public void ExecuteSQLite(SqliteDA sqliteDA)
        {
            UpgradeDynamicGridFieldsConfiguration(sqliteDA);
        }

        private void UpgradeDynamicGridFieldsConfiguration(ISqlDA currentDb)
        {
            // This must run before the upgrade, because UpgradePreviousVersionGet looks users up
            // in GlobalListEmployee.
            GlobalVars.LoadListEmployeesForLogin();
            UpgradePreviousVersion(currentDb);
        }


        private void UpgradePreviousVersion(ISqlDA currentDb)
        {
            try
            {
                string sql = "SELECT * FROM Config WHERE Id!='DGF_DynamicReport' AND Id Like 'DGF_%'";
                DataTable dt = currentDb.GetDataTable(sql);
                string Id2 = string.Empty;
                string SecondaryId = string.Empty;
                string Data = string.Empty;
                string Name = string.Empty;
                currentDb.StartTransaction();
                // The rows were read into dt before this delete, so the loop below still sees
                // every original row.
                currentDb.ExecuteCommand("DELETE FROM Config WHERE Id!='DGF_DynamicReport' AND Id Like 'DGF_%'");

                // Assembly.Load throws if the reports assembly can't be loaded, which lands in the
                // catch and rolls back the delete.
                Type[] objs = Assembly.Load("RalnoRa.GC.Reports").GetTypes();
                Type type = null;

                foreach (DataRow item in dt.Rows)
                {
                    if (item.IsNull("Id")) continue;
                    // Drops the four-character prefix that the query matched on.
                    Name = item["Id"].ToString().Substring(4);
                    SecondaryId = !item.IsNull("SecondaryId") ? item["SecondaryId"].ToString() : string.Empty;
                    Data = !item.IsNull("Data") ? item["Data"].ToString() : string.Empty;
                    Id2 = string.Empty;
                    var splitName = Name.Split('_');
                    // A trailing Guid segment becomes Id2. For example, SalesDaily_<guid> gives
                    // Name SalesDaily and Id2 that Guid, and the join keeps any inner underscores.
                    // A name with no underscore is never split.
                    if (splitName.Length > 1 && Guid.TryParse(splitName.LastOrDefault(), out Guid id))
                    {
                        Id2 = id.ToString();
                        Name = string.Join("_", splitName, 0, splitName.Length - 1);
                    }
                    // Matches on the simple type name only, taking the first type if several share
                    // it.
                    type = objs.FirstOrDefault(t => t.Name == Name);
                    // Rows naming no type in RalnoRa.GC.Reports are dropped, since their originals
                    // were already deleted.
                    if (type == null) continue;
                    var dynamicConfig = new DynamicGridFieldsConfig(type, Id2);
                    dynamicConfig.Deserialize(Data);
                    dynamicConfig.SetSecondaryId(SecondaryId);
                    UpgradePreviousVersionGet(dynamicConfig);
                }
                currentDb.CommitTransaction();
            }
            catch (Exception ex)
            {
                currentDb.RollbackTransaction();
                Log.Write(ex);
            }
        }

        private void UpgradePreviousVersionGet(DynamicGridFieldsConfig config)
        {
            // Configs whose SecondaryId is empty or not an integer are skipped, so they are not
            // written back after the delete.
            if (!Int32.TryParse(config.SecondaryId, out int userId))
            {
                return;
            }

            // SingleOrDefault throws if two employees share an Id, which aborts the whole upgrade
            // through the caller's catch.
            var currentUser = GlobalVars.GlobalListEmployee.SingleOrDefault(o => o.Id == userId);
            if (currentUser == null)
            {
                return;
            }

            List<DynamicGridFieldConfiguration> items = new List<DynamicGridFieldConfiguration>();
            foreach (var item in config.DynamicFields)
            {
                var itm = new DynamicGridFieldConfiguration(config.GetEntityType(), config.GetDynamicReportGuid());
                itm.DynamicField.Copy(item);
                itm.PermissionType = PermissionTypes.CurrenUser;
                itm.UserId = currentUser.Id;
                items.Add(itm);
            }
            _provider.Save(items);
        }
    }
}
