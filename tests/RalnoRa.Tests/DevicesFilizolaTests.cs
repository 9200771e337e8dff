using System;
using System.IO;
using System.Linq;
using RalnoRa.Business;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Utils;
using Xunit;

namespace RalnoRa.Tests
{
    /// <summary>
    /// The export of the items to a Filizola scale (WeighingScaleManager.ExportFilizola): the items saved in the
    /// program's own schema (the widgets' database), loaded into the program's item list as the start does, written as
    /// the scale's file of fixed-width records.
    /// </summary>
    [Collection("Widgets")]
    public class DevicesFilizolaTests
    {
        readonly DbUniversal _db;

        public DevicesFilizolaTests(WidgetsDatabase database)
        {
            _db = Db.CurrentDatabase;
        }

        [Fact]
        public void TheScaleFileHoldsOneRecordForEachItemWithANumericKeyOutsideTheReservedOnes()
        {
            int key = new Random().Next(100000, 999999);
            string word = "F" + key;
            var provider = new ItemProvider(_db);
            Assert.True(provider.Save(new ItemBE { KeyId = key.ToString(), Description = word + " banana da Madeira ao quilo", ItemType = 1, RetailPrice1 = 12.5m }, true));
            Assert.True(provider.Save(new ItemBE { KeyId = (key + 1).ToString(), Description = word + " pao", ItemType = 0, RetailPrice1 = 0.35m }, true));
            Assert.True(provider.Save(new ItemBE { KeyId = (key + 2).ToString(), Description = "M" + key + " ma\u00e7\u00e3", ItemType = 0, RetailPrice1 = 1m }, true));
            Assert.True(provider.Save(new ItemBE { KeyId = "9042", Description = word + " reserved", RetailPrice1 = 1m }, true));
            Assert.True(provider.Save(new ItemBE { KeyId = word, Description = word + " not numeric", RetailPrice1 = 1m }, true));
            GlobalVars.LoadListItems();

            string file = Path.Combine(Path.GetTempPath(), "filizola_" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                new WeighingScaleManager().ExportFilizola(file);
                string text = File.ReadAllText(file);
                Assert.Equal(new[] { key.ToString("000000") + "P" + (word + " banana da Madeira").Substring(0, 22) + "0001250",
                    (key + 1).ToString("000000") + "U" + (word + " pao").PadRight(22) + "0000035" },
                    text.Split(new[] { "\r\n" }, StringSplitOptions.None).Where(line => line.Contains(word)));
                Assert.EndsWith("\r\n", text);
                // one byte a character, no byte-order mark: the record keeps its width
                Assert.Contains((key + 2).ToString("000000") + "U" + ("M" + key + " ma\u00e7\u00e3").PadRight(22) + "0000100\r\n", System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file)));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
