namespace RalnoRa.Utils
{
    /// <summary>
    /// Composite display formats ("{0:mask}") for grid and pivot cells.
    /// </summary>
    public static class Formats
    {
        /// <summary>
        /// Quantities, with the mask of GlobalVars.QuantityMaskFormat.
        /// </summary>
        public static string QuantityFormat
        {
            get { return "{0:" + GlobalVars.QuantityMaskFormat + "}"; }
        }
    }
}
