/*
 * Plain record of four billing strings (licence number, phone, email, address), with a copy method
 * and a field-by-field equality test.
 */
namespace RalnoRa.Entities
{
    public class BillingData
    {
        private string _licNumber;
        private string _phoneNumber;
        private string _email;
        private string _address;

        public string LicNumber
        {
            get { return this._licNumber; }
            set { this._licNumber = value; }
        }

        public string PhoneNumber
        {
            get { return this._phoneNumber; }
            set { this._phoneNumber = value; }
        }

        public string Email
        {
            get { return this._email; }
            set { this._email = value; }
        }

        public string Address
        {
            get { return this._address; }
            set { this._address = value; }
        }

        /// <summary>
        /// MemberwiseClone copies the four string references. Strings are immutable, so the copy
        /// can be changed without affecting the original.
        /// </summary>
        public BillingData Clone()
        {
            return (BillingData)this.MemberwiseClone();
        }

        /// <summary>
        /// Null and anything that isn't a BillingData are unequal. Otherwise all four strings are
        /// compared by value with ==, and two null fields count as equal.
        /// </summary>
        public bool IsEquals(object obj)
        {
            if (obj == null || (!(obj is BillingData)))
                return false;


            BillingData isEqual = (BillingData)obj;

            return (this.LicNumber == isEqual.LicNumber &&
                        this.PhoneNumber == isEqual.PhoneNumber &&
                         this.Email == isEqual.Email &&
                        this.Address == isEqual.Address);

        }

    }

}
