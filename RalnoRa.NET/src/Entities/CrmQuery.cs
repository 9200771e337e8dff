/*
 * Maps a user's saved query to the CrmQuery table, with Id as the key.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace RalnoRa.Entities
{
    [Table("CrmQuery")]
    public class CrmQuery
    {
        [Key]
        public int Id { get; set; }
        public int UserId { get; set; }
        public QueryType Type { get; set; }
        public string Description { get; set; }
        public string Query { get; set; }

        /// <summary>
        /// Values 0 and 1 are explicit, and stored rows hold the number, so these values should not
        /// change.
        /// </summary>
        public enum QueryType
        {
            Customer = 0,
            Crm = 1
        }
    }
}
