/*
 * Describes a zone for a terminal with a value range, an item price, access lists kept as plain
 * strings and a sync timestamp.
 */
using System;
using RalnoRa.DataSync;

namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(BoardZoneSynchronizer))]
    public class BoardZoneBE
    {
        #region Constructors

        public BoardZoneBE()
        {
            // Both constructors stamp SyncStamp with DateTime.Now, the local clock time at
            // creation, and it changes only when assigned afterwards.
            this._syncStamp = DateTime.Now;
        }
        public BoardZoneBE(int terminal, String description, int initialValue, int finalValue, int itemPrice)
        {
            // Id, AuthorizedEmployees, AuthorizedTerminals and the boolean flags are not set by
            // this constructor and keep their defaults of 0, null and false.
            this.Terminal = terminal;
            this.Description = description;
            this.InitialValue = initialValue;
            // There is no check that InitialValue is not above FinalValue; both values are stored
            // as given.
            this.FinalValue = finalValue;
            this.ItemPrice = itemPrice;
            this._syncStamp = DateTime.Now;
        }

        #endregion Constructors

        #region Methods Interface IBoardZone

        public int Id { set; get; }

        public int Terminal { set; get; }

        public String Description { set; get; }

        public int InitialValue { set; get; }

        public int FinalValue { set; get; }

        public int ItemPrice { set; get; }

        public String AuthorizedEmployees
        {
            set { this._authorizedEmployees = value; }
            get { return this._authorizedEmployees; }
        }

        public DateTime SyncStamp
        {
            set { _syncStamp = value; }
            get { return _syncStamp; }
        }

        public Boolean UseAlternativeTax { set; get; }

        public Boolean InitialUserOnly { set; get; }

        public String AuthorizedTerminals
        {
            set { this._authorizedTerminals = value; }
            get { return this._authorizedTerminals; }
        }

        public Boolean IsNew { set; get; }
        #endregion

        #region Variables

        private String _authorizedEmployees;
        private String _authorizedTerminals;
        private DateTime _syncStamp;

        #endregion  Variables
    }
}
