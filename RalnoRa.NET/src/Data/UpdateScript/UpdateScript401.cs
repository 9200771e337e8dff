/*
 * Rewrites stored type names for the inventory global existence report on MySQL, pointing saved
 * Config data and FilterAndViewSettings rows from the RalnoRa.GC.Reports type to the Entities type
 * in RalnoRa.NET. SQLite gets no change, so ExecuteSQLite is empty.
 */
using System;

namespace RalnoRa.Data.UpdateScript {
    internal class UpdateScript401 : IUpdateScript {
        public int Version => 401;

        public void ExecuteMySQL(MySqlDA mySqlDA) {
            mySqlDA.ExecuteCommand(UpdateInventoryReportsPaths);
        }

        public void ExecuteSQLite(SqliteDA sqliteDA) {
        }

        /// <summary>
        /// Holds two statements in one command text. REPLACE swaps every occurrence of the full
        /// assembly-qualified name, so text lacking that exact old string, version included, is
        /// left as it is.
        /// </summary>
        private string UpdateInventoryReportsPaths => @"
                       UPDATE Config 
                       SET 
                           Data = REPLACE(Data,
                                          'GC.Reports.Model.InventoryGlobalExistenceData, RalnoRa.GC.Reports, Version=1.0.0.0',
                                          'Entities.InventoryGlobalExistenceData, RalnoRa.NET, Version=0.0.0.0')
                       WHERE
                       Id = 'InventoryGlobalExistenceData.ReportList.DefaultView';
                               
                               
                       UPDATE FilterAndViewSettings 
                       SET 
                           FilterAndViewData = REPLACE(FilterAndViewData,
                                               'GC.Reports.Model.InventoryGlobalExistenceData, RalnoRa.GC.Reports, Version=1.0.0.0',
                                               'Entities.InventoryGlobalExistenceData, RalnoRa.NET, Version=0.0.0.0')
                       WHERE
                       	TypeName = 'InventoryGlobalExistenceData';";
    }
}
