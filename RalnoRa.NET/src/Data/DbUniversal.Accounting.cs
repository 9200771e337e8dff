/*
 * Stores account categories as a parent-linked tree and account headings as a flat list, both
 * keyed by an Id the caller supplies, typically from the MAX(Id) + 1 helpers. Inserts and updates
 * share AccountParameters, which writes null text as DBNull and Guids as strings; reads turn them
 * back through ReadGuid. ParentOf treats a NULL ParentId as 0, the top level, for all tree logic.
 * The tree list walks down breadth first, the placement check walks up, and delete relinks
 * children to the parent before removing the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    /// <summary>
    /// Account categories (table AccountCategory, a tree through ParentId, 0 at the top) and account
    /// headings (table AccountHeading) used to classify business account ledger entries. The Id is
    /// chosen by the caller (GetAccountCategoriesNextSugestedId / GetNextFreeAccountHeadingId).
    /// </summary>
    public partial class DbUniversal
    {
        /// <summary>
        /// Column order shared by every category query; ReadAccountCategory and ParentOf read the
        /// rows by these names.
        /// </summary>
        private const string AccountCategoryColumns = "Id, ParentId, Name, Description, PictureId, ThumbId";
        private const string AccountHeadingColumns = "Id, Name, Description, PictureId, ThumbId";

        #region Account categories
        /// <summary>
        /// The INSERT names no ParentId column, so the new row gets whatever default the database
        /// gives that column.
        /// </summary>
        public int AccountCategorieInsert(AccountCategoriesBE entity)
        {
            return ExecuteCommand("INSERT INTO AccountCategory (Id, Name, Description, PictureId, ThumbId) VALUES (@p_id, @p_name, @p_description, @p_pictureId, @p_thumbId)",
                AccountParameters(entity.Id, entity.Name, entity.Description, entity.PictureId, entity.ThumbId));
        }

        public int AccountCategorieUpdate(AccountCategoriesBE entity)
        {
            return ExecuteCommand("UPDATE AccountCategory SET Name = @p_name, Description = @p_description, PictureId = @p_pictureId, ThumbId = @p_thumbId WHERE Id = @p_id",
                AccountParameters(entity.Id, entity.Name, entity.Description, entity.PictureId, entity.ThumbId));
        }

        /// <summary>
        /// Removes the category; its subcategories move up to its own parent.
        /// </summary>
        public int AccountCategorieDelete(AccountCategoriesBE entity)
        {
            // Reads the parent first. A missing row or a NULL ParentId gives 0, so the children
            // then move to the top level.
            DataRow row = GetDataRow("SELECT ParentId FROM AccountCategory WHERE Id = @p_id", CreateParameter("@p_id", entity.Id));
            int parentId = row == null || row.IsNull("ParentId") ? 0 : Convert.ToInt32(row["ParentId"]);
            // Relinking runs before the delete so no row is left pointing at a removed Id.
            // Example: deleting 2, whose parent is 1, gives its child 4 the ParentId 1.
            ExecuteCommand("UPDATE AccountCategory SET ParentId = @p_parentId WHERE ParentId = @p_id",
                CreateParameter("@p_parentId", parentId), CreateParameter("@p_id", entity.Id));
            // Returns only the DELETE's row count: 1 when the category existed, 0 otherwise.
            return ExecuteCommand("DELETE FROM AccountCategory WHERE Id = @p_id", CreateParameter("@p_id", entity.Id));
        }

        public AccountCategoriesBE AccountCategorieSelect(int id)
        {
            DataRow row = GetDataRow("SELECT " + AccountCategoryColumns + " FROM AccountCategory WHERE Id = @p_id", CreateParameter("@p_id", id));
            return row == null ? null : ReadAccountCategory(row);
        }

        public List<AccountCategoriesBE> GetAllAccountCategories()
        {
            var result = new List<AccountCategoriesBE>();
            foreach (DataRow row in GetDataTable("SELECT " + AccountCategoryColumns + " FROM AccountCategory ORDER BY Id").Rows)
            {
                result.Add(ReadAccountCategory(row));
            }
            return result;
        }

        /// <summary>
        /// The categories below parentGroup, at any depth (all of them for 0), each with its
        /// ParentId, parents before their children.
        /// </summary>
        public DataTable GetAccountCategoriesTreeList(int parentGroup)
        {
            // All categories are loaded once and scanned in memory; Clone gives result the same
            // columns but no rows.
            DataTable all = GetDataTable("SELECT " + AccountCategoryColumns + " FROM AccountCategory ORDER BY Id");
            DataTable result = all.Clone();
            var parents = new Queue<int>();
            var seen = new HashSet<int>();
            parents.Enqueue(parentGroup);
            // Breadth first: each dequeued id adds its direct children in Id order and queues
            // them. Example: with 1 (parent 0), 2 and 3 (parent 1) and 4 (parent 2), a parentGroup
            // of 1 yields 2, 3, 4.
            while (parents.Count > 0)
            {
                int parent = parents.Dequeue();
                foreach (DataRow row in all.Rows)
                {
                    int id = Convert.ToInt32(row["Id"]);
                    // seen stops a category from being added twice and ends the walk if the
                    // ParentId links form a cycle; the starting id itself is never added.
                    if (ParentOf(row) == parent && id != parentGroup && seen.Add(id))
                    {
                        result.ImportRow(row);
                        parents.Enqueue(id);
                    }
                }
            }
            return result;
        }

        public int GetAccountCategoriesNextSugestedId()
        {
            // One more than the highest Id, or 1 for an empty table; the value is not reserved,
            // only suggested.
            return Convert.ToInt32(ExecuteScalarCommand("SELECT IFNULL(MAX(Id), 0) + 1 FROM AccountCategory"));
        }

        /// <summary>
        /// Whether originalGroup may be placed under destinationGroup: not under itself nor under
        /// one of its own subcategories (0, the top, is always possible).
        /// </summary>
        public bool CheckIfAccountCategorieIsPossible(int originalGroup, int destinationGroup)
        {
            var seen = new HashSet<int>();
            int current = destinationGroup;
            // Walks up from the destination through the parents; seen ends the loop on a cycle,
            // and reaching 0 means the top. Example: moving 1 under 4 climbs 4, 2, 1 and returns
            // false.
            while (current != 0 && seen.Add(current))
            {
                if (current == originalGroup)
                    return false;
                DataRow row = GetDataRow("SELECT ParentId FROM AccountCategory WHERE Id = @p_id", CreateParameter("@p_id", current));
                // An unknown Id ends the walk, and the move counts as possible.
                if (row == null)
                    break;
                current = ParentOf(row);
            }
            return true;
        }

        /// <summary>
        /// A category can be deleted while no business account ledger entry uses it.
        /// </summary>
        public bool CanDeleteAccountCategorie(int groupId)
        {
            // COUNT is compared with 0, so a single ledger row using the category is enough to
            // block its deletion.
            return Convert.ToInt32(ExecuteScalarCommand("SELECT COUNT(*) FROM BusinessAccountLedger WHERE AccountCategoryId = @p_id", CreateParameter("@p_id", groupId))) == 0;
        }

        public DataTable GetAllTopLevelAccountCategorie(bool order)
        {
            return GetSubCategoriesForId(0, order);
        }

        /// <summary>
        /// The direct subcategories of parentId, by name when order is set, by Id otherwise.
        /// </summary>
        public DataTable GetSubCategoriesForId(int parentId, bool order)
        {
            // Only the ORDER BY text is built from order, while parentId goes in as a parameter.
            // Ordering by name breaks ties by Id.
            return GetDataTable("SELECT " + AccountCategoryColumns + " FROM AccountCategory WHERE ParentId = @p_parentId ORDER BY " + (order ? "Name, Id" : "Id"),
                CreateParameter("@p_parentId", parentId));
        }

        /// <summary>
        /// A NULL ParentId reads as 0, the top level, in both tree walks and the parent lookup.
        /// </summary>
        private static int ParentOf(DataRow row)
        {
            return row.IsNull("ParentId") ? 0 : Convert.ToInt32(row["ParentId"]);
        }

        private static AccountCategoriesBE ReadAccountCategory(DataRow row)
        {
            var entity = new AccountCategoriesBE();
            entity.Id = Convert.ToInt32(row["Id"]);
            if (!row.IsNull("Name"))
                entity.Name = row["Name"].ToString();
            if (!row.IsNull("Description"))
                entity.Description = row["Description"].ToString();
            entity.PictureId = ReadGuid(row, "PictureId");
            entity.ThumbId = ReadGuid(row, "ThumbId");
            return entity;
        }
        #endregion

        #region Account headings
        public int AccountHeadingInsert(AccountHeadingBE entity)
        {
            return ExecuteCommand("INSERT INTO AccountHeading (Id, Name, Description, PictureId, ThumbId) VALUES (@p_id, @p_name, @p_description, @p_pictureId, @p_thumbId)",
                AccountParameters(entity.Id, entity.Name, entity.Description, entity.PictureId, entity.ThumbId));
        }

        public int AccountHeadingUpdate(AccountHeadingBE entity)
        {
            return ExecuteCommand("UPDATE AccountHeading SET Name = @p_name, Description = @p_description, PictureId = @p_pictureId, ThumbId = @p_thumbId WHERE Id = @p_id",
                AccountParameters(entity.Id, entity.Name, entity.Description, entity.PictureId, entity.ThumbId));
        }

        public int AccountHeadingDelete(AccountHeadingBE entity)
        {
            return ExecuteCommand("DELETE FROM AccountHeading WHERE Id = @p_id", CreateParameter("@p_id", entity.Id));
        }

        public AccountHeadingBE AccountHeadingSelect(int id)
        {
            DataRow row = GetDataRow("SELECT " + AccountHeadingColumns + " FROM AccountHeading WHERE Id = @p_id", CreateParameter("@p_id", id));
            if (row == null)
                return null;

            var entity = new AccountHeadingBE();
            entity.Id = Convert.ToInt32(row["Id"]);
            if (!row.IsNull("Name"))
                entity.Name = row["Name"].ToString();
            if (!row.IsNull("Description"))
                entity.Description = row["Description"].ToString();
            entity.PictureId = ReadGuid(row, "PictureId");
            entity.ThumbId = ReadGuid(row, "ThumbId");
            return entity;
        }

        public DataTable AccountHeadingSelectAll()
        {
            return GetDataTable("SELECT " + AccountHeadingColumns + " FROM AccountHeading ORDER BY Id");
        }

        public int GetNextFreeAccountHeadingId()
        {
            // Same MAX(Id) + 1 rule as for categories, applied to AccountHeading.
            return Convert.ToInt32(ExecuteScalarCommand("SELECT IFNULL(MAX(Id), 0) + 1 FROM AccountHeading"));
        }
        #endregion

        /// <summary>
        /// Shared by category and heading insert and update. Guids are written as strings,
        /// Guid.Empty included, while a null name or description becomes DBNull.
        /// </summary>
        private IDbDataParameter[] AccountParameters(int id, string name, string description, Guid pictureId, Guid thumbId)
        {
            return new IDbDataParameter[]
            {
                CreateParameter("@p_id", id),
                CreateParameter("@p_name", (object)name ?? DBNull.Value),
                CreateParameter("@p_description", (object)description ?? DBNull.Value),
                CreateParameter("@p_pictureId", pictureId.ToString()),
                CreateParameter("@p_thumbId", thumbId.ToString())
            };
        }

        /// <summary>
        /// NULL, or text that is not a Guid, reads as Guid.Empty instead of throwing.
        /// </summary>
        private static Guid ReadGuid(DataRow row, string column)
        {
            Guid value;
            return !row.IsNull(column) && Guid.TryParse(row[column].ToString(), out value) ? value : Guid.Empty;
        }
    }
}
