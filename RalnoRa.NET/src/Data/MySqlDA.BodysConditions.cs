using System;
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        /// <summary>
        /// Builds a " WHERE ..." clause joining every criterion that is set with AND (the same rules
        /// as SqliteDA's); null when none is set.
        /// </summary>
        internal string GetBodysConditions(DocumentSelectionCriteria criteria)
        {
            var conditions = new List<string>();
            if (criteria.TypeId != null)
                conditions.Add($"DocumentTypeId={criteria.TypeId}");
            if (criteria.DocumentType != null)
                conditions.Add($"ifnull(DocumentType,0) = {(int)criteria.DocumentType.Value}");
            if (criteria.SeriesId != null)
                conditions.Add($"SerieId={criteria.SeriesId}");

            AddRangeCondition(conditions, "Number", criteria.InitialNumber?.ToString(), criteria.FinalNumber?.ToString());
            AddRangeCondition(conditions, "EntityKeyId",
                criteria.InitialEntity == null ? null : QuoteLiteral(criteria.InitialEntity),
                criteria.FinalEntity == null ? null : QuoteLiteral(criteria.FinalEntity));
            AddRangeCondition(conditions, "CreationUserId", criteria.InitialSalesman?.ToString(), criteria.FinalSalesman?.ToString());

            // Whole inclusive days on CloseDate, or on CreationDate when DateFilterCriteria says so.
            string dateColumn = criteria.DateFilterCriteria == DateFilterCriteria.CreationDate ? "date(CreationDate)" : "date(CloseDate)";
            AddRangeCondition(conditions, dateColumn,
                criteria.InitialDate == null ? null : "'" + criteria.InitialDate.Value.ToString("yyyy-MM-dd") + "'",
                criteria.FinalDate == null ? null : "'" + criteria.FinalDate.Value.ToString("yyyy-MM-dd") + "'");

            // A null InvoiceType matches "".
            if (criteria.InvoiceTypes != null && criteria.InvoiceTypes.Count > 0)
                conditions.Add($"ifnull(InvoiceType,'') IN ({string.Join(",", criteria.InvoiceTypes.Select(x => QuoteLiteral(x)))}) ");

            if (conditions.Count > 0)
                return " WHERE " + string.Join(" AND ", conditions.ToArray());
            return null;
        }

        /// <summary>Both bounds give an inclusive BETWEEN, one bound gives >= or &lt;=.</summary>
        private static void AddRangeCondition(List<string> conditions, string column, string initial, string final)
        {
            if (initial != null && final != null)
                conditions.Add($"{column} BETWEEN {initial} AND {final}");
            else if (initial != null)
                conditions.Add($"{column} >= {initial}");
            else if (final != null)
                conditions.Add($"{column} <= {final}");
        }

        /// <summary>A MySQL string literal: backslashes and single quotes escaped; null gives ''.</summary>
        private static string QuoteLiteral(object value)
        {
            return "'" + (value?.ToString() ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''") + "'";
        }
    }
}
