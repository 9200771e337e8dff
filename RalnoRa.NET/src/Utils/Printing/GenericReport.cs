using System.Collections;
using System.Collections.Generic;

namespace RalnoRa.Utils.Printing
{
    /// <summary>
    /// Data handed to a card layout: one header object and its detail rows. The layout engine
    /// flattens it into one object whose properties are the header's plus one holding Details.
    /// </summary>
    public class GenericReport
    {
        public object Header { get; set; }

        public IList Details { get; set; }

        /// <summary>
        /// Extra named values of the header (the layout engine lists them when it flattens the
        /// report).
        /// </summary>
        public Dictionary<string, object> HeaderVars { get; set; }
    }

    /// <summary>
    /// Typed form used by the reports; the values live in the base so the engine reads them
    /// without knowing H and D.
    /// </summary>
    public class GenericReport<H, D> : GenericReport
    {
        public new H Header
        {
            get { return (H)base.Header; }
            set { base.Header = value; }
        }

        public new List<D> Details
        {
            get { return (List<D>)base.Details; }
            set { base.Details = value; }
        }
    }
}
