/*
 * Maps the infoResultOper XML element to a result code and message for XmlSerializer. The series
 * response classes compare CodResultOper against fixed code strings to decide whether an operation
 * succeeded.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace RalnoRa.Entities
{
    [XmlType(Namespace = "http://at.gov.pt/")]
    [XmlRoot("infoResultOper")]
    [DesignerCategory("code")]
    [Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class OperationResultInfo
    {
        private string _codResultOperField;

        private string _msgResultOperField;

        /// <summary>
        /// The element is declared with the XML integer type but held as a string, so callers
        /// compare it with string literals such as "2002". Order 0 and 1 put codResultOper ahead of
        /// msgResultOper.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0, ElementName = "codResultOper", DataType = "integer")]
        public String CodResultOper
        {
            get
            {
                return this._codResultOperField;
            }
            set
            {
                this._codResultOperField = value;
            }
        }

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1, ElementName = "msgResultOper")]
        public String MsgResultOper
        {
            get
            {
                return this._msgResultOperField;
            }
            set
            {
                this._msgResultOperField = value;
            }
        }
    }
}
