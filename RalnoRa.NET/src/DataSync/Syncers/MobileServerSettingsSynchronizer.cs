/*
 * Exposes selected server configuration to mobile devices as name/value pairs: nine IniFile
 * numbers describing weight, value and total-value barcodes, plus the current currency symbol and
 * its position. GetList builds a fresh list of these 11 entries on each call, so devices receive
 * the settings as they are at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.DataSync.Syncers
{
	public class MobileServerSettingsSynchronizer : InMemoryOperationProvider
	{
		public void Save(object entity)
		{
			throw new NotImplementedException();
		}

		public void Update(object entity)
		{
			throw new NotImplementedException();
		}

		public void Delete(object entity)
		{
			throw new NotImplementedException();
        }

        public IEnumerable GetList()
        {
            // Every value is converted to text with ToString. The currency entries read
            // GlobalVars.GlobalActualCurrency, so building the list throws if that is null. Entry
            // names are sent exactly as written, including the two lowercase currency keys.
            return new List<MobileServerSettings>
            {
                new MobileServerSettings("WeightBarcodeChars", IniFile.WBarcodeChars.ToString()),
                new MobileServerSettings("WeightChars", IniFile.WeightChars.ToString()),
                new MobileServerSettings("WeightDecimalPosition", IniFile.WDecimalPosition.ToString()),
                new MobileServerSettings("ValueBarcodeChars", IniFile.VBarcodeChars.ToString()),
                new MobileServerSettings("ValueChars", IniFile.ValueChars.ToString()),
                new MobileServerSettings("ValueDecimalPosition", IniFile.VDecimalPosition.ToString()),
                new MobileServerSettings("TotalValueBarcodeChars", IniFile.TVBarcodeChars.ToString()),
                new MobileServerSettings("TotalValueChars", IniFile.TValueChars.ToString()),
                new MobileServerSettings("TotalValueDecimalPosition", IniFile.TVDecimalPosition.ToString()),
                new MobileServerSettings("currencysymbol",  GlobalVars.GlobalActualCurrency.Symbol),
                new MobileServerSettings("currencyposition", GlobalVars.GlobalActualCurrency.SymbolPosition.ToString())
            };
        }

        public void ReloadList()
		{
			throw new NotImplementedException();
		}
	}
}
