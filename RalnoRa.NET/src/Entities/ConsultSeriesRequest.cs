/*
 * Holds the filter values for a series query as plain get/set properties. Each property reads and
 * writes its own private field, with no checks, trimming or conversion, so whatever a caller
 * assigns is kept as given.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ConsultSeriesRequest
    {
        private String _serieField;

        private String _tipoSerieField;

        private String _classeDocField;

        private String _tipoDocField;

        private String _codValidacaoSerieField;

        /// <summary>
        /// DataRegistoDeField and DataRegistoAteField are non-nullable DateTime values. A bound
        /// that was never set reads as DateTime.MinValue, and nothing here can tell that apart from
        /// a bound set to that value on purpose.
        /// </summary>
        private DateTime _dataRegistoDeField;

        private DateTime _dataRegistoAteField;

        private String _estadoField;

        private String _meioProcessamentoField;

        /// <summary>
        /// The empty constructor leaves all seven strings null and both dates at DateTime.MinValue.
        /// Callers must assign whatever the query needs.
        /// </summary>
        public ConsultSeriesRequest()
        {
        }

        public String SerieField
        {
            get
            {
                return this._serieField;
            }
            set
            {
                this._serieField = value;
            }
        }

        public String TipoSerieField
        {
            get
            {
                return this._tipoSerieField;
            }
            set
            {
                this._tipoSerieField = value;
            }
        }

        public String ClasseDocField
        {
            get
            {
                return this._classeDocField;
            }
            set
            {
                this._classeDocField = value;
            }
        }

        public String TipoDocField
        {
            get
            {
                return this._tipoDocField;
            }
            set
            {
                this._tipoDocField = value;
            }
        }

        public String CodValidacaoSerieField
        {
            get
            {
                return this._codValidacaoSerieField;
            }
            set
            {
                this._codValidacaoSerieField = value;
            }
        }

        public DateTime DataRegistoDeField
        {
            get
            {
                return this._dataRegistoDeField;
            }
            set
            {
                this._dataRegistoDeField = value;
            }
        }

        /// <summary>
        /// Neither date setter looks at the other bound, so DataRegistoDeField may be later than
        /// DataRegistoAteField without any error here.
        /// </summary>
        public DateTime DataRegistoAteField
        {
            get
            {
                return this._dataRegistoAteField;
            }
            set
            {
                this._dataRegistoAteField = value;
            }
        }

        public String EstadoField
        {
            get
            {
                return this._estadoField;
            }
            set
            {
                this._estadoField = value;
            }
        }

        public String MeioProcessamentoField
        {
            get
            {
                return this._meioProcessamentoField;
            }
            set
            {
                this._meioProcessamentoField = value;
            }
        }
    }
}
