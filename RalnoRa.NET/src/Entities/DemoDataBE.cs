/*
 * Carries the settings of a single demo: its number, name, business model, XDProg value and tax
 * country region. Each is exposed through a property that only reads or writes its field, with no
 * validation or cross-checks between them.
 */
using RalnoRa.License;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Guarda los datos de una demo.
    /// </summary>
    public class DemoDataBE
    {
        private int _demoNumber;
        private string _demoName;
        private BusinessModel _businessModel;
        /// <summary>
        /// This is the backing field for XDProgram, so the field name and the property name differ.
        /// </summary>
        private XDProg _licenseType;
        private TaxCountryRegion _taxCountryRegion;

        /// <summary>
        /// DemoNumber is 0 and DemoName is null until they are assigned, and the other fields hold
        /// their type's default.
        /// </summary>
        public DemoDataBE() { }

        public string DemoName
        {
            get
            {
                return _demoName;
            }

            set
            {
                _demoName = value;
            }
        }

        public BusinessModel BusinessModelDemo
        {
            get
            {
                return _businessModel;
            }

            set
            {
                _businessModel = value;
            }
        }

        public XDProg XDProgram
        {
            get
            {
                return _licenseType;
            }

            set
            {
                _licenseType = value;
            }
        }

        public int DemoNumber
        {
            get
            {
                return _demoNumber;
            }

            set
            {
                _demoNumber = value;
            }
        }

        public TaxCountryRegion TaxCountryRegion
        {
            get
            {
                return _taxCountryRegion;
            }

            set
            {
                _taxCountryRegion = value;
            }
        }
    }
}
