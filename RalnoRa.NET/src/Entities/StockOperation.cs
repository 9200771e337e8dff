using RalnoRa.DataSync;
using RalnoRa.DataSync.Syncers;
using System;

namespace RalnoRa.Entities
{
	/// <summary>
	/// Stock operations are synchronised by ItemStockSynchronizer; OriginalOperationDate below
	/// exists so the synced record carries the date as first entered.
	/// </summary>
	[DataSyncProvider(typeof(ItemStockSynchronizer))]
	public class StockOperation
	{
		// Kinds of a handheld stock document (MobileDocument.Type). The numbers are not given in the code;
		// they follow the order of the messages PostInventoryMessage shows for them.
		public const int INVENTORY = 0;
		public const int ENTRY = 1;
		public const int EXIT = 2;
		public const int ADJUST_INVENTORY = 3;
		public string ItemKeyId { get; set; }
		public int WarehouseId { get; set; }
		public int DestinationWarehouseId { get; set; }
		public int EntityType { get; set; }
		public StockFlow StockFlow { get; set; }
		public StockBehaviour StockBehaviour { get; set; }
		public decimal Quantity { get; set; } 
		public DateTime OperationDate { get; set; }
        /// <summary>
        /// MinValue marks "never set", so OriginalOperationDate falls back to OperationDate until
        /// something assigns it.
        /// </summary>
        private DateTime _originalOperationDate = DateTime.MinValue;
		/// <summary>
		/// In order to sync Stock Entries correctly to other databases (i.e. Central), the exact operation must be transmitted.
		/// Multiple operations can be created using the same date (Ex: Privavio Importer -> Stock Balance before the oldest operation).
		/// When this happens, DateTime of operation is stored with ++seconds, to avoid duplicate syncing records. 
		/// However, it should be possible to restore the original date, when syncing from local to central, so that database content remains the same.
		/// </summary>
		public DateTime OriginalOperationDate { get { return _originalOperationDate == DateTime.MinValue ? OperationDate : _originalOperationDate; } set { _originalOperationDate = value; } }
		public Guid DocumentGuid { get; set; }
		public Guid DetailGuid { get; set; }
		public decimal LastCostPrice { get; set; }
		public decimal AverageCostPrice { get; set; }
		public string AttributeCode { get; set; }
		public bool IsUndoOperation { get; set; }
		public bool IsTransfer { get; set; }
        public bool ForceSaveZero { get; set; }
		/// <summary>
		/// Shallow copy: value fields are duplicated and the _originalOperationDate field is
		/// carried over, so a clone whose OperationDate is then shifted still reports the original
		/// date.
		/// </summary>
		public StockOperation Clone()
		{
			return (StockOperation)this.MemberwiseClone();
		}
	}
}
