using System;
using System.Collections.Generic;
namespace RalnoRa.Entities.SAFT.SAFTPT103_01
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.81.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="urn:OECD:StandardAuditFile-Tax:PT_1.03_01", IsNullable=false)]
    public class Customer
    {
        private string customerIDField;
        private string accountIDField;
        private string customerTaxIDField;
        private string companyNameField;
        private string contactField;
        private AddressStructure billingAddressField;
        private AddressStructure[] shipToAddressField;
        private string telephoneField;
        private string faxField;
        private string emailField;
        private string websiteField;
        private string selfBillingIndicatorField;


        public static implicit operator Entity(Customer customer)
        {
            if (customer == null)
            {
                return null;
            }
            Entity entity = new Entity();
            entity.EntityID = customer.CustomerID;
            entity.Vat = customer.CustomerTaxID;
            entity.Name = customer.CompanyName;
            entity.ContactName = customer.Contact;
            entity.ContactPhone = customer.Telephone;
            entity.ContactEmail = customer.Email;
            entity.Fax1 = customer.Fax;
            entity.WebSite = customer.Website;
            if (customer.BillingAddress != null)
            {
                entity.Address = customer.BillingAddress.AddressDetail;
                entity.PostalCode = customer.BillingAddress.PostalCode;
                entity.City = customer.BillingAddress.City;
                entity.Country = customer.BillingAddress.Country;
            }
            if (customer.ShipToAddress != null && customer.ShipToAddress.Length > 0)
            {
                var addressList = new List<EntityAddress>();
                foreach (var item in customer.ShipToAddress)
                {
                    addressList.Add(new EntityAddress()
                    {
                        AddressLine1 = item.AddressDetail,
                        PostalCode = item.PostalCode,
                        City = item.City,
                        Country = item.Country
                    }

                    );
                }
                entity.AddressList = addressList;
            }
            return entity;
        }

        public static implicit operator Customer(Entity entity)
        {
            if (entity == null)
            {
                return null;
            }
            Customer customer = new Customer() { AccountID = "Desconhecido", SelfBillingIndicator = "0" };
            if (string.IsNullOrEmpty(entity.KeyId))
            {
                customer.CustomerID = entity.Vat + ".0";
            }
            else
            {
                customer.CustomerID = entity.Vat + "." + entity.KeyId + ".0";
            }

            customer.CustomerTaxID = entity.Vat;
            customer.CompanyName = entity.Name;
            customer.Contact = entity.ContactName;
            customer.Telephone = entity.ContactPhone;
            customer.Email = entity.ContactEmail;
            customer.Fax = entity.Fax1;
            customer.Website = entity.WebSite;
            customer.BillingAddress = new AddressStructure()
            {
                AddressDetail = entity.Address,
                PostalCode = entity.PostalCode,
                City = entity.City,
                Country = entity.Country
            };

            if (entity.AddressList != null && entity.AddressList.Count > 0)
            {
                customer.ShipToAddress = new AddressStructure[entity.AddressList.Count];
                for (int i = 0; i < entity.AddressList.Count; i++)
                {
                    customer.ShipToAddress[i] = new AddressStructure()
                    {
                        AddressDetail = entity.AddressList[i].AddressLine1 + " " + entity.AddressList[i].AddressLine2,
                        PostalCode = entity.AddressList[i].PostalCode,
                        City = entity.AddressList[i].City,
                        Country = entity.AddressList[i].Country
                    };
                }
            }
            return customer;
        }

        public string CustomerID
        {
            get
            {
                return this.customerIDField;
            }
            set
            {
                this.customerIDField = value;
            }
        }

        public string AccountID
        {
            get
            {
                return this.accountIDField;
            }
            set
            {
                this.accountIDField = value;
            }
        }

        public string CustomerTaxID
        {
            get
            {
                return this.customerTaxIDField;
            }
            set
            {
                this.customerTaxIDField = value;
            }
        }

        public string CompanyName
        {
            get
            {
                return this.companyNameField;
            }
            set
            {
                this.companyNameField = value;
            }
        }

        public string Contact
        {
            get
            {
                return this.contactField;
            }
            set
            {
                this.contactField = value;
            }
        }

        public AddressStructure BillingAddress
        {
            get
            {
                return this.billingAddressField;
            }
            set
            {
                this.billingAddressField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("ShipToAddress")]
        public AddressStructure[] ShipToAddress
        {
            get
            {
                return this.shipToAddressField;
            }
            set
            {
                this.shipToAddressField = value;
            }
        }


        public string Telephone
        {
            get
            {
                return this.telephoneField;
            }
            set
            {
                this.telephoneField = value;
            }
        }

        public string Fax
        {
            get
            {
                return this.faxField;
            }
            set
            {
                this.faxField = value;
            }
        }

        public string Email
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }

        public string Website
        {
            get
            {
                return this.websiteField;
            }
            set
            {
                this.websiteField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "integer")]
        public string SelfBillingIndicator
        {
            get
            {
                return this.selfBillingIndicatorField;
            }
            set
            {
                this.selfBillingIndicatorField = value;
            }
        }
    }
}
