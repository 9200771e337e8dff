/*
 * Holds one person's identity and postal-address details as independent read/write properties,
 * with no validation or behaviour of its own. The parameterless constructor sets nothing, so every
 * string starts as null, DateOfBirth as DateTime.MinValue and DeliveryRegionId as 0 until a caller
 * assigns them.
 */
using System;
using System.IO;

namespace RalnoRa.Entities
{
    public class CitizenCardInfo
    {
        string _name;
        string _identificationNumber;
        DateTime _dateOfBirth;
        string _vat;
        /// <summary>
        /// Only a reference to the caller's stream is kept here; the class never opens, rewinds or
        /// disposes it, so whoever supplies the stream keeps ownership and must keep it readable
        /// for as long as Photo is used.
        /// </summary>
        Stream _photo;
        string _address;
        string _addressLine2;
        string _portNumber;
        string _complement;
        string _neighborhood;
        string _reference;
        string _city;
        string _state;
        string _postalCode;
        string _country;
        /// <summary>
        /// Stays 0 unless assigned, so 0 cannot be told apart from a region that was never set.
        /// </summary>
        int _deliveryRegionId;        

        /// <summary>
        /// Sets nothing, so an instance is usable right away but every field holds its type
        /// default.
        /// </summary>
        public CitizenCardInfo()
        {
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string IdentificationNumber
        {
            get { return _identificationNumber; }
            set { _identificationNumber = value; }
        }

        /// <summary>
        /// Reads back as DateTime.MinValue when never assigned, so consumers that need a real date
        /// must check for that value.
        /// </summary>
        public DateTime DateOfBirth
        {
            get { return _dateOfBirth; }
            set { _dateOfBirth = value; }
        }

        public string Vat
        {
            get { return _vat; }
            set { _vat = value; }
        }

        /// <summary>
        /// The getter returns the same stream object that was set, at whatever position the last
        /// reader left it.
        /// </summary>
        public Stream Photo
        {
            get { return _photo; }
            set { _photo = value; }
        }

        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }

        public string AddressLine2
        {
            get { return _addressLine2; }
            set { _addressLine2 = value; }
        }

        public string Complement
        {
            get { return _complement; }
            set { _complement = value; }
        }

        public string Neighborhood
        {
            get { return _neighborhood; }
            set { _neighborhood = value; }
        }

        public string Reference
        {
            get { return _reference; }
            set { _reference = value; }
        }

        public string PortNumber
        {
            get { return _portNumber; }
            set { _portNumber = value; }
        }

        public string City
        {
            get { return _city; }
            set { _city = value; }
        }

        public string State
        {
            get { return _state; }
            set { _state = value; }
        }

        public string PostalCode
        {
            get { return _postalCode; }
            set { _postalCode = value; }
        }

        public string Country
        {
            get { return _country; }
            set { _country = value; }
        }

        public int DeliveryRegionId
        {
            get { return _deliveryRegionId; }
            set { _deliveryRegionId = value; }
        }
    }
}
