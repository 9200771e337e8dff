using RalnoRa.Utils;
using MySqlConnector;
using RalnoRa.Framework;
using System.Linq;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Representation of data from a relation table per document
    /// </summary> 
	public class ExtraTableRecord : ExtendableObject
    {
		/// <value>
		/// Identifier of the record
		/// </value>
		 public int Id { get; set; }
        
	}
}
