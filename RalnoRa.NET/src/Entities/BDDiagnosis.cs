/*
 * Holds two separate tallies, one for collation and one for engine, each with its own list of
 * detail strings, and adds the two counts into a total.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class BDDiagnosis
    {
        private int _occurrencesCollation;
        private int _occurrencesEngine;
        private List<String> _detailsCollation;
        private List<String> _detailsEngine;

        public BDDiagnosis()
        {
            // Counts and lists are set independently, and nothing keeps a count equal to its
            // list's length, so code that adds a detail must also raise the matching count itself.
            this._occurrencesCollation = 0;
            this._occurrencesEngine = 0;
            this._detailsCollation = new List<string>();
            this._detailsEngine = new List<string>();
        }

        public int NumTotalOccurrences
        {
            // Example: 2 collation occurrences plus 3 engine occurrences give 5.
            get { return (_occurrencesCollation + _occurrencesEngine); }
        }

        public int OccurrencesCollation
        {
            get { return this._occurrencesCollation; }
            set { this._occurrencesCollation = value; }
        }

        public int OccurrencesEngine
        {
            get { return this._occurrencesEngine; }
            set { this._occurrencesEngine = value; }
        }

        public List<string> DetailsCollation
        {
            get { return this._detailsCollation; }
            set { this._detailsCollation = value; }
        }

        public List<string> DetailsEngine
        {
            get { return this._detailsEngine; }
            set { this._detailsEngine = value; }
        }


    }
}
