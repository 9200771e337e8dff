/*
 * Describes one field of a user-built report: its name, caption, value type, optional entity link,
 * pivot area, format string and visibility. The format string is chosen from a fixed per-type
 * table that maps format strings to display labels, and FormattingValues exposes that table for
 * the current FieldType. Only changes to EntityType raise PropertyChanged. Clone gives a shallow
 * copy that shares the objects it references with the original.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;
using Language = RalnoRa.Utils.Localization.Language;
using DisplayNameAttribute = RalnoRa.Utils.DisplayNameLocalizedAttribute;
namespace RalnoRa.GC.Reports.Model
{
	public class DynamicReportField : INotifyPropertyChanged
    {
        private Type _entityType;
        /// <summary>
        /// Outer keys are exact Type objects, so types such as int? or double find no entry. Inner
        /// keys are format strings and the values are the labels shown for them; for DateTime the
        /// keys are standard .NET date and time format specifiers.
        /// </summary>
        private Dictionary<Type, Dictionary<string, string>> _formattingValues = new Dictionary<Type, Dictionary<string, string>>()
        {
            {
                typeof(string), new Dictionary<string, string>()
                {
                    { "", "" },
                    { "00 0000000", "Telefone" },
                    { "@cell_attributeCodeDescription", "Atributos" }
                }
            },
            {
                typeof(Int32), new Dictionary<string, string>()
                {
                    { "", "" },
                    { GlobalVars.QuantityMaskFormat, "Quantidade" }
                }
            },
            {
                typeof(Int64), new Dictionary<string, string>()
                {
                    { "", "" },
                    { GlobalVars.QuantityMaskFormat, "Quantidade" },
                    { GlobalVars.CurrencyMaskFormat, "Moeda" },
                    { " " + GlobalVars.CurrencyPriceMaskFormat, "Preço" }
                }
            },
            {
                typeof(decimal), new Dictionary<string, string>()
                {
                    { "", "" },
                    { GlobalVars.QuantityMaskFormat, "Quantidade" },
                    { GlobalVars.CurrencyMaskFormat, "Moeda" },
                    { " " + GlobalVars.CurrencyPriceMaskFormat, "Preço" }
                }
            },
            {
                typeof(DateTime), new Dictionary<string, string>()
                {
                    { "", "" },
                    { "d", "18/11/2015" },
                    { "D", "quarta-feira, 18 de Novembro de 2015" },
                    { "t", "12:00 AM" },
                    { "T", "12:00:00 AM" },
                    { "f", "quarta-feira, 18 de Novembro de 2015 12:00 AM" },
                    { "F", "quarta-feira, 18 de Novembro de 2015 12:00:00 AM" },
                    { "g", "3/12/2003 12:00 AM" },
                    { "G", "3/12/2003 12:00:00 AM" }
                }
            }
        };

        [DisplayName(31236 /*"Nome"*/)]
        public string Name { get; set; }

        [DisplayName(37705 /*"Descrição"*/)]
        public string Caption { get; set; }

        [DisplayName(322 /*"Tipo"*/)]
        public Type FieldType { get; set; }

        [DisplayName(30017 /*"Tipo Relacionamento"*/)]
        [Browsable(false)]
        public Type EntityType
        {
            get { return _entityType; }
            set
            {
                _entityType = value;
                // This is the only setter here that notifies listeners, and it raises the event
                // even when the same value is assigned again, since it makes no equality check.
                RaisePropertyChanged("EntityType");
            }
        }
        public EntityLinkParameters EntityLink { get; set; }
        public PivotFieldArea Area { get; set; }
        private string _formatting;
        public string Formatting
        {
            get { return _formatting; }
            set { _formatting = value; }
        }
        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
        /// <summary>
        /// Hidden from property grids and skipped by JSON serialization; it is derived from
        /// FieldType on each read rather than stored.
        /// </summary>
        [Browsable(false)]
        [JsonIgnore]
        public Dictionary<string, string> FormattingValues
        {
            get
            {
                // For example, typeof(decimal) returns the four-entry decimal table, while a null
                // FieldType or typeof(bool) falls through to a new empty dictionary. A matched
                // table is returned by reference, so editing it changes this instance's table.
                if (FieldType != null && _formattingValues.ContainsKey(FieldType))
                    return _formattingValues[FieldType];

                return new Dictionary<string, string>();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged(string propertyName)
        {
            // Handlers are invoked only when at least one is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public DynamicReportField Clone()
        {
            // The clone shares the format table, EntityLink and Type references, and also the
            // PropertyChanged subscribers attached at cloning time.
            return (DynamicReportField)MemberwiseClone();
        }
    }
}
