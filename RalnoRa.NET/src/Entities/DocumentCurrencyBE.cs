namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentCurrencyBE : ExtendableObject
    {
        public DateTime Date { get; set; }
        public int DecimalItemPlaces { get; set; }
        public int DecimalPlaces { get; set; }
        public string Description { get; set; }
        public decimal EuroConvertionRate { get; set; }
        public int Id { get; set; }
        public string KeyId { get; set; }
        public string Symbol { get; set; }
        public int SymbolPosition { get; set; }
        public DateTime SyncStamp { get; set; }

        /// <summary>
        /// A .NET number format for amounts in this currency, with its decimal places; with
        /// withSymbol the symbol is written on the side SymbolPosition gives (0 after, 1 before),
        /// with groupThousands the thousands are separated.
        /// </summary>
        public string MaskCurrency(bool withSymbol, bool groupThousands)
        {
            var mask = (groupThousands ? "#,##0" : "0") + (this.DecimalPlaces > 0 ? "." + new string('0', this.DecimalPlaces) : string.Empty);
            if (!withSymbol || string.IsNullOrEmpty(this.Symbol))
                return mask;
            var symbol = "'" + this.Symbol.Replace("'", string.Empty) + "'";
            return this.SymbolPosition == 1 ? symbol + " " + mask : mask + " " + symbol;
        }

        /// <summary>
        /// A copy to change without touching this one (the cached currency): the values are copied
        /// and the custom values get their own dictionary; lists and other objects are shared.
        /// </summary>
        public DocumentCurrencyBE Clone()
        {
            var clone = (DocumentCurrencyBE)MemberwiseClone();
            clone.CustomValues = new Dictionary<string, object>(CustomValues, StringComparer.InvariantCultureIgnoreCase);
            return clone;
        }
    }
}
