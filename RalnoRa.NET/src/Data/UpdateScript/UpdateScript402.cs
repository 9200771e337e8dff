using System;

namespace RalnoRa.Data.UpdateScript {
    internal class UpdateScript402 : IUpdateScript {
        public int Version => 402;

        public void ExecuteMySQL(MySqlDA mySqlDA) {
            mySqlDA.ExecuteCommand(UpdateEmployeeCheckingAddHoursToDate);
        }

        public void ExecuteSQLite(SqliteDA sqliteDA) {
            sqliteDA.ExecuteCommand(UpdateEmployeeCheckingAddHoursToDateSqlLite);
        }

        /// <summary>
        /// Date is cut to midnight and the Hours time added, e.g. 2020-05-04 17:00 with Hours 08:30
        /// gives 2020-05-04 08:30.
        /// </summary>
        private string UpdateEmployeeCheckingAddHoursToDate => @"
                       UPDATE employeechecking SET
                       Date = addtime(date(date), time(Hours));";


        /// <summary>
        /// datetime with a time string as its modifier does not reset the day before adding it, so
        /// Date is first cut to midnight with date() to behave like the MySQL text.
        /// </summary>
        private string UpdateEmployeeCheckingAddHoursToDateSqlLite => @"
                       UPDATE employeechecking SET
                       Date = datetime(date(Date), time(Hours));";
    }
}
