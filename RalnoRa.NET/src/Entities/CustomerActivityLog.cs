/*
 * Holds, for one licence number, the last fiscal document (its text, number and date) and the last
 * service order (its number and date). It is a plain property bag with no logic.
 */
namespace RalnoRa.Entities
{
    public class CustomerActivityLog
    {
        private string _licensenumber;
        private string _lastFiscalDocument;
        private int _lastFiscalDocNumber;
        /// <summary>
        /// Both dates in this class are kept as long values rather than DateTime. Nothing here
        /// converts or checks them, so their unit is whatever the code that fills them uses.
        /// </summary>
        private long _lastFiscalDocDate;
        private int _lastServiceOrderNumber;
        private long _lastServiceOrderDate;


        public string LicenseNumber
        {
            get { return this._licensenumber; }
            set { this._licensenumber = value; }
        }

        public string LastFiscalDocument
        {
            get { return this._lastFiscalDocument; }
            set { this._lastFiscalDocument = value; }
        }

        public int LastFiscalDocNumber
        {
            get { return this._lastFiscalDocNumber; }
            set { this._lastFiscalDocNumber = value; }
        }

        public long LastFiscalDocDate
        {
            get { return this._lastFiscalDocDate; }
            set { this._lastFiscalDocDate = value; }
        }

        public int LastServiceOrderNumber
        {
            get { return this._lastServiceOrderNumber; }
            set { this._lastServiceOrderNumber = value; }
        }

        public long LastServiceOrderDate
        {
            get { return this._lastServiceOrderDate; }
            set { this._lastServiceOrderDate = value; }
        }


    }
}
