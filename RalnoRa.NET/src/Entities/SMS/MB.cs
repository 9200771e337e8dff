/*
 * Holds payment reference data. RefMB stores the Entidade, Referencia and Valor values as plain
 * strings, and MBRef pairs one RefMB with a volume, a unit price, a type and a description.
 */
using System;
using System.Xml.Serialization;
using RalnoRa.Entities.SAFTAO.SAFTAO1_01_01_A;

namespace RalnoRa.Entities.SMS
{
    public class RefMB
    {
        private string _entity;
        private string _value;
        private string _reference;

        /// <summary>
        /// Entidade reads and writes _entity, Referencia maps to _reference and Valor to _value;
        /// the pairs match by meaning, not by declaration order.
        /// </summary>
        public string Entidade
        {
            get { return _entity; }
            set { _entity = value; }
        }

        public string Referencia
        {
            get { return _reference; }
            set { _reference = value; }
        }

        public string Valor
        {
            get { return _value; }
            set { _value = value; }
        }
    }

    public class MBRef
    {
        private int _volume;

        private decimal _unitPrice;

        private string _type;

        private string _desc;

        private RefMB _refMB;

        public int Volume { get => _volume; set => _volume = value; }
        /// <summary>
        /// UnitPrice is a decimal while every RefMB value is a string, so any conversion between
        /// them is left to callers.
        /// </summary>
        public decimal UnitPrice { get => _unitPrice; set => _unitPrice = value; }
        public string Type { get => _type; set => _type = value; }
        public string Desc { get => _desc; set => _desc = value; }
        public RefMB RefMB { get => _refMB; set => _refMB = value; }
    }
}
