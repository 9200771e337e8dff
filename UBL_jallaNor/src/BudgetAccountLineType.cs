using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace UBL_jallaNor
{
	[DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlRoot("BudgetAccountLine", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [Serializable()]
    [XmlType("BudgetAccountLineType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
	[GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
	public class BudgetAccountLineType {
        [XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

 		[XmlElement("TotalAmount", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
		public AmountType TotalAmount { get; set; }

		[XmlIgnore()]
		private List<BudgetAccountType> _budgetAccount;
		
		[XmlElement("BudgetAccount")]
		public List<BudgetAccountType> BudgetAccount {
			get {
			    return _budgetAccount;
			}
			private set {
			    _budgetAccount = value;
			}
		}
		
		[XmlIgnore()]
		public bool BudgetAccountSpecified { get {
			    return (this.BudgetAccount.Count != 0);
			} }

		public BudgetAccountLineType() {
			this._budgetAccount = new List<BudgetAccountType>();
		}
	}
}
