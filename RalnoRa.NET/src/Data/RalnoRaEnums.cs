namespace RalnoRa.Data
{
    public static class RalnoRaEnums
    {
        /// <summary>
        /// Item types of document lines that are kept out of a closed document. They take numbers
        /// that no member of Utils.ItemType (0 to 21) uses; an informative eco-tax line has a type
        /// of its own here, unlike the item (EcoTax with no value), so that deductible eco-tax
        /// lines are not left out with it.
        /// </summary>
        public enum ItemTypes
        {
            InvisibleItemFromCombo = 22,
            NutritionalInformation = 23,
            InformativeEcotax = 24
        }
    }
}
