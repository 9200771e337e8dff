/*
 * Plain data holder for one bunker file row: a document identifier, key, series, number and file
 * name, each with a localized display name.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports
{
    public class BunkerFile
    {
        [DisplayNameLocalized(31146)]
        public string DocumentIdentifier { get; set; }
        [DisplayNameLocalized(32069)]
        public string DocumentKeyId { get; set; }
        [DisplayNameLocalized(32218)]
        public int SerieId { get; set; }
        [DisplayNameLocalized(102)]
        public int Number { get; set; }
        [DisplayNameLocalized(325)]
        public string Filename { get; set; }

        public BunkerFile()
        {

        }
    }
}
