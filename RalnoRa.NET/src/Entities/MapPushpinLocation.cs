using System.Globalization;
using System.Text.RegularExpressions;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Dá os valores das coordenadas a localizar no mapa
    /// na longitude o seu valor influencia o mapa para o lado 
    /// esquerdo ou direito 
    /// na latitude o seu valor influencia o mapa para cima ou para
    /// baixo
    /// As coordenadas são verificadas antes de serem atribuidas
    /// </summary>
    public class MapPushpinLocation : IMapPushpinLocation
    {
        #region Methods

        /// <summary>
        /// Returns false and keeps the previous latitude when the text is not a number or does not
        /// match the pattern.
        /// </summary>
        public bool SetLatitude(string latitude)
        {
            double tmp;
            // InvariantCulture means a dot is the decimal separator, for example "38.722252",
            // whatever the machine culture.
            if (!double.TryParse(
            latitude,
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out tmp))
                {
                    tmp = 0;
                    return false;
                }
            // Utilizar expressão regular para verificar se é double,
            // evita a passagem de Double.NaN, Double.PositiveInfinity
            // e Double.NegativeInfinity
            if (!Regex.IsMatch(latitude, @"-?([1-8]?[0-9]\.{1}\d{1,6}|90\.{1}0{1,6})"))
            {
                tmp = 0;
                return false;
            }

            // The field is updated only after both checks pass.
            _latitude = tmp;
            return true;
        }

        /// <summary>
        /// Same rules as SetLatitude. The pattern allows degree values up to 180 with 1 to 6
        /// decimals.
        /// </summary>
        public bool SetLongitude(string longitude)
        {
            double tmp;
            if (!double.TryParse(
                longitude,
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out tmp))
            {
                tmp = 0;
                return false;
            }
            // Utilizar expressão regular para verificar se é double,
            // evita a passagem de Double.NaN, Double.PositiveInfinity
            // e Double.NegativeInfinity
            if (!Regex.IsMatch(longitude, @"-?((([1]?[0-7][0-9]|[1-9]?[0-9])\.{1}\d{1,6})|[1]?[1-8][0]\.{1}0{1,6})"))
            {
                tmp = 0;
                return false;
            }
            // The field is updated only after both checks pass.
            _longitude = tmp;
            return true;
        }

        #endregion

        #region Properties

        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }

        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }

        public object Qualifier
        {
            get { return _qualifier; }
            set { _qualifier = value; }
        }

        public object ToolTipData
        {
            get { return _toolTipData; }
            set { _toolTipData = value; }
        }
        #endregion

        #region Attributes

        double _latitude;
        double _longitude;
        object _qualifier;    //-> Mapeado como identificador de local do cliente, document, etc...

        //-> Mapeado como os dados para a criação do tooltip associado ao pushpin
        //   Em principio será sempre um array de dois elementos em que o primeiro será o título a ser apresentado
        //   no tooltip e o segundo os dados a ser apresentados no tooltip
        object _toolTipData;
        #endregion

        #region Constructors

        public MapPushpinLocation()
        { }      

        #endregion
    }
}
