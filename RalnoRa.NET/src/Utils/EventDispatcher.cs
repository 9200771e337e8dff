/*
 * Defines event-argument classes for password selection, progress reporting and voucher printing,
 * plus a default data-layer event sink and a static holder for it. EventDispatcher keeps one
 * shared IDataEvents instance, which starts as MyDataLayerEvents. That default answers every
 * message with Ok and does nothing on progress calls. Replacing the instance through
 * setDataLayerEvents changes it for every caller of getDataLayerEvents.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;


using RalnoRa.Utils;

namespace RalnoRa.Utils
{
	public class PasswordSelectionEventArgs : EventArgs
	{
		public PasswordSelectionEventArgs(List<string> correctHash, RalnoRa.Utils.Hash.HashType hashType, PasswordSelectionMode mode)
		{
			this._mode = mode;
			this._hashedCorrectPassword = correctHash;
			this._hashType = hashType;
		}

		/// <summary>
		/// This overload leaves HashedCorrectPassword null, so handlers must not assume a list
		/// exists when Mode is NewInput.
		/// </summary>
		public PasswordSelectionEventArgs(RalnoRa.Utils.Hash.HashType hashType, PasswordSelectionMode mode = PasswordSelectionMode.NewInput)
		{
			this._mode = mode;
			this._hashType = hashType;
		}

		// ---- "in" variables -------------------------------------------------------

		private PasswordSelectionMode _mode;
		public PasswordSelectionMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		/// <summary>
		/// Holds the accepted hash strings to compare against when the first constructor supplies
		/// them.
		/// </summary>
		private List<string> _hashedCorrectPassword;
		public List<string> HashedCorrectPassword
		{
			get { return _hashedCorrectPassword; }
			set { _hashedCorrectPassword = value; }
		}

		private string _hashedNewPassword;
		public string HashedNewPassword
		{
			get { return _hashedNewPassword; }
			set { _hashedNewPassword = value; }
		}

		private RalnoRa.Utils.Hash.HashType _hashType;
		public RalnoRa.Utils.Hash.HashType HashType
		{
			get { return _hashType; }
			set { _hashType = value; }
		}

		// ---- "out" variables ------------------------------------------------------

		private bool _result;
		/// <summary>
		/// A handler sets this; until then it is false.
		/// </summary>
		public bool Result
		{
			get { return _result; }
			set { _result = value; }
		}

		// ---- Other variables ------------------------------------------------------

		public bool Handled { get; set; }

	}

	public class ProgressBarEventArgs : EventArgs
	{
		/// <summary>
		/// Leaves both counts at zero.
		/// </summary>
		public ProgressBarEventArgs()
		{

		}

		public ProgressBarEventArgs(int mainProgress, int mainTotal)
		{
			this._mainProgress = mainProgress;
			this._mainTotal = mainTotal;
		}

		// ---- "in" variables -------------------------------------------------------
		private int _mainProgress;
		public int MainProgress
		{
			get { return _mainProgress; }
			set { _mainProgress = value; }
		}

		private int _mainTotal;
		public int MainTotal
		{
			get { return _mainTotal; }
			set { _mainTotal = value; }
		}

	}

	public class VoucherPrintEventArgs : EventArgs
	{
		public Voucher Voucher { get; private set; }
		public Entity Entity { get; private set; }

		public VoucherPrintEventArgs(Voucher vouchers, Entity entity)
		{
			this.Voucher = vouchers;
			this.Entity = entity;
		}
	}


	public class MyDataLayerEvents : IDataEvents
	{
		public MyDataLayerEvents() { }


		/// <summary>
		/// Returns Ok whatever the title, description or type, and shows nothing.
		/// </summary>
		public MessageResponse SendMessage(String title, String description, MessageType type)
		{
			return MessageResponse.Ok;
		}


		public void ProgressStart()
		{

		}

		public void ProgressFinish()
		{

		}
	}



	public static class EventDispatcher
	{
		private static IDataEvents _DataLayerEvents = new RalnoRa.Utils.MyDataLayerEvents();
		public static IDataEvents getDataLayerEvents()
		{
			return _DataLayerEvents;
		}
		/// <summary>
		/// The parameter is typed MyDataLayerEvents, so only that class or a subclass can be
		/// installed here. A null argument is stored as given, and later getDataLayerEvents calls
		/// return null.
		/// </summary>
		public static void setDataLayerEvents(RalnoRa.Utils.MyDataLayerEvents dataLayerEvents)
		{
			_DataLayerEvents = dataLayerEvents;
		}



	}
}
