/*
 * Holds one blacklisted phone entry as an Id, the phone text and a description; each property only
 * reads or writes its backing field, so no format check, trimming or null guard is applied.
 */
namespace RalnoRa.Entities
{
    /// <summary>
    /// Lista negra de números
    /// </summary>
    public class DeliveryBlackListBE
    {
        private int _id;
        private string _phone;
        private string _description;

        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }

            set
            {
                _phone = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Leaves Id at 0 and Phone and Description null until they are set.
        /// </summary>
        public DeliveryBlackListBE() { }
    }
}
