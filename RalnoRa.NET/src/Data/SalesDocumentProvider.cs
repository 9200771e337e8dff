/*
 * Builds a provider bound to one database connection, either the caller's or the shared Db one,
 * which is set up first when none exists. Both constructors fill the global payment-type list only
 * when it is null or empty, so instances share it. The serial-number providers use the same
 * connection, and StartupLimit returns a decimal threshold picked by the licence's client country
 * code.
 */
using Dapper;
using RalnoRa.Data;
using RalnoRa.Utils;



namespace RalnoRa.Data
{
    public partial class SalesDocumentProvider
    {
        private readonly DbUniversal _currentDb;
        private readonly ItemSerialNumberProvider _itemSerialNumberProvider;
        private readonly ItemSerialNumberDetailProvider _itemSerialNumberDetailProvider;

        /// <summary>
        /// Example: code 258 returns 300000, and any code other than the three checked returns
        /// 7500.
        /// </summary>
        public static decimal StartupLimit
        {
            get
            {
                if (Utils.XDLicence.ClientCountryCode == 244)
                {
                    return (decimal)1125000.00;
                }

                if (Utils.XDLicence.ClientCountryCode == 258)
                {
                    return (decimal)300000.00;
                }

                if (Utils.XDLicence.ClientCountryCode == 238)
                {
                    return (decimal)450000.00;
                }

                return (decimal)7500.00;
            }
        }

       

        private readonly DocumentsBodysExtraInfoHelper _extraInfoHelper = new DocumentsBodysExtraInfoHelper();


        public SalesDocumentProvider()
        {
            // Settings are loaded, then configured, then connected, and only when no connection
            // exists yet.
            if (Db.CurrentDatabase == null)
            {
                IniFile.Load();
                Db.Configure();
                Db.Connect();
            }

            _currentDb = Db.CurrentDatabase;

            // The list is static, so a later instance skips this query once an earlier one has
            // filled it.
            if (GlobalVars.GlobalListPaymentType == null || GlobalVars.GlobalListPaymentType.Count == 0)
            {
                PaymentTypeProvider paymentTypeProvider = new PaymentTypeProvider(_currentDb);
                GlobalVars.GlobalListPaymentType = paymentTypeProvider.GetAll();
            }

            _itemSerialNumberProvider = new ItemSerialNumberProvider(_currentDb);
            _itemSerialNumberDetailProvider = new ItemSerialNumberDetailProvider(_currentDb);
        }

        /// <summary>
        /// Uses the given context as is, with none of the connect steps of the parameterless
        /// constructor.
        /// </summary>
        public SalesDocumentProvider(DbUniversal context)
        {
            this._currentDb = context;

            if (GlobalVars.GlobalListPaymentType == null || GlobalVars.GlobalListPaymentType.Count == 0)
            {
                PaymentTypeProvider paymentTypeProvider = new PaymentTypeProvider(_currentDb);
                GlobalVars.GlobalListPaymentType = paymentTypeProvider.GetAll();
            }

            _itemSerialNumberProvider = new ItemSerialNumberProvider(_currentDb);
            _itemSerialNumberDetailProvider = new ItemSerialNumberDetailProvider(_currentDb);
        }
    }
}
