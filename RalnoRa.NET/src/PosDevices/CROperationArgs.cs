using System;
using RalnoRa.BusinessAccountFlow.Operation;

namespace RalnoRa.PosDevices
{
	/// <summary>
	/// A cash movement the cash machine asked of the register (money in or out), with the manual
	/// cashier operation the register made for it.
	/// </summary>
	public class CROperationArgs : EventArgs
	{
		public CashierAccountManualOperation Operation { get; set; }
	}
}
