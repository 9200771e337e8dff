using Newtonsoft.Json;
using System;

namespace RalnoRa.Entities
{
    /// <summary>
    /// Configuration of the visibility for the favorites panel
    /// </summary>
    public class FavoritesVisibility : IConfig
    {
        /// <summary>
        /// Both panels are visible by default, so settings loaded without these fields keep them
        /// on.
        /// </summary>
        public FavoritesVisibility()
        {
            FamixVisibility = true;
            DeliveryVisibility = true;
        }

        #region Public Properties

        /// <summary>
        /// Key of the configuration
        /// </summary>
        public string Id => "FavoritesVisibilityConfig";

        /// <summary>
        /// String used in addition to the Id as key to the queue
        /// </summary>
        public string SecondaryId => "";
        
        public bool FamixVisibility { get; set; }
        
        public bool DeliveryVisibility { get; set; }

        #endregion

        #region Serialize / Deserialize

        /// <summary>
        /// Serialize the configuration
        /// </summary>
        /// <returns>String with configuration</returns>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// deserialize the configuration
        /// </summary>
        /// <param name="objectString">String with the info to deserialize</param>
        /// <returns>True if all ok</returns>
        public bool Deserialize(string objectString)
        {
            try
            {
                // Input of "null" yields null; the next line then throws NullReferenceException,
                // which the catch turns into false.
                var favVis = JsonConvert.DeserializeObject<FavoritesVisibility>(objectString);
                FamixVisibility = favVis.FamixVisibility;
                DeliveryVisibility = favVis.DeliveryVisibility;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
