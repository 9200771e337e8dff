/*
 * Reads account headings through the DbUniversal chosen at construction and turns each row of
 * AccountHeadingSelectAll into an AccountHeadingBE. Name and Description stay unset when their
 * cells are NULL, and the two picture Guids fall back to Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Reads the account headings (table AccountHeading) through the DbUniversal it was given, or
    /// through Db.CurrentDatabase when none is passed.
    /// </summary>
    public class AccountHeadingProvider
    {
        private DbUniversal _currentDb;

        public AccountHeadingProvider()
        {
            this._currentDb = Db.CurrentDatabase;
        }

        public AccountHeadingProvider(DbUniversal context)
        {
            this._currentDb = context;
        }

        /// <summary>Every account heading, ordered by Id.</summary>
        public List<AccountHeadingBE> GetAll()
        {
            List<AccountHeadingBE> result = new List<AccountHeadingBE>();
            foreach (DataRow row in _currentDb.AccountHeadingSelectAll().Rows)
            {
                AccountHeadingBE heading = new AccountHeadingBE();
                // Convert.ToInt32 throws on a NULL cell, so every row must carry an Id; only the
                // other columns are guarded against NULL.
                heading.Id = Convert.ToInt32(row["Id"]);
                if (!row.IsNull("Name"))
                    heading.Name = row["Name"].ToString();
                if (!row.IsNull("Description"))
                    heading.Description = row["Description"].ToString();
                heading.PictureId = ReadGuid(row, "PictureId");
                heading.ThumbId = ReadGuid(row, "ThumbId");
                result.Add(heading);
            }
            return result;
        }

        /// <summary>
        /// A NULL cell and text that does not parse as a Guid both give Guid.Empty, so callers
        /// cannot tell the two apart.
        /// </summary>
        private static Guid ReadGuid(DataRow row, string column)
        {
            Guid value;
            return !row.IsNull(column) && Guid.TryParse(row[column].ToString(), out value) ? value : Guid.Empty;
        }
    }
}
