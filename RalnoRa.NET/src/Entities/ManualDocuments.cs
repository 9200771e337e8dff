/*
 * A plain holder for a manual document's series, number and creation date, each stored in a
 * private field behind an unchecked property.
 */
using System;

namespace RalnoRa.Entities
{
    public class ManualDocuments
    {
        #region Properties
        public int Serie
        {
            get
            {
                return _serie;
            }
            set
            {
                _serie = value;
            }
        }

        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        }

        public DateTime CreationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                _creationDate = value;
            }
        }
        #endregion

        #region CTOR
        public ManualDocuments()
        {
        }

        /// <summary>
        /// The parameters share the backing fields' names, so the body assigns through the
        /// properties with this; a bare _serie = _serie would only reassign the parameter.
        /// </summary>
        public ManualDocuments(int _serie, int _number, DateTime _creationDate)
        {
            this.Serie = _serie;
            this.Number = _number;
            this.CreationDate = _creationDate;
        }
        #endregion

        private int _serie;
        private int _number;
        private DateTime _creationDate;
    }
}
