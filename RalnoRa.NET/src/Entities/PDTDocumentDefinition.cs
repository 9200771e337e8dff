/*
 * Stores, without any checks, where values sit in an input source: a path that may name a
 * directory, an optional separator character, and for each of seven values a start position paired
 * with a length. Callers fill the properties and read them back. Clone gives an independent copy
 * that can be edited without affecting the original.
 */
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PDTDocumentDefinition
    {
        private bool _isDirectory;
        private string _filePath;
        /// <summary>
        /// UseSeparator and Character are set separately and nothing here ties them together, so
        /// Character can still be null while UseSeparator is true.
        /// </summary>
        private bool _useSeparator;
        private string _character;
        /// <summary>
        /// Each PosIni field is paired with the Length field after it. Every one defaults to 0 on a
        /// new instance and accepts any int, including negative values, so range checks must happen
        /// where the positions are used.
        /// </summary>
        private int _referencePosIni;
        private int _referenceLength;
        private int _amountPosIni;
        private int _amountLength;
        /// <summary>
        /// Amount and unit price each have a second position/length pair for their decimal part,
        /// kept apart from the pair for the whole part.
        /// </summary>
        private int _amountDecimalPosIni;
        private int _amountDecimalLength;
        private int _priceUnitPosIni;
        private int _priceUnitLength;
        private int _priceUnitDecimalPosIni;
        private int _priceUnitDecimalLength;
        private int _warehousePosIni;
        private int _warehouseLength;
        private int _salesUnitPosIni;
        private int _salesUnitLength;

        public bool IsDirectory
        {
            get { return _isDirectory; }
            set { _isDirectory = value; }
        }

        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public bool UseSeparator
        {
            get { return _useSeparator; }
            set { _useSeparator = value; }
        }

        public string Character
        {
            get { return _character; }
            set { _character = value; }
        }

        public int ReferencePosIni
        {
            get { return _referencePosIni; }
            set { _referencePosIni = value; }
        }

        public int ReferenceLength
        {
            get { return _referenceLength; }
            set { _referenceLength = value; }
        }

        public int AmountPosIni
        {
            get { return _amountPosIni; }
            set { _amountPosIni = value; }
        }

        public int AmountLength
        {
            get { return _amountLength; }
            set { _amountLength = value; }
        }

        public int AmountDecimalPosIni
        {
            get { return _amountDecimalPosIni; }
            set { _amountDecimalPosIni = value; }
        }

        public int AmountDecimalLength
        {
            get { return _amountDecimalLength; }
            set { _amountDecimalLength = value; }
        }

        public int PriceUnitPosIni
        {
            get { return _priceUnitPosIni; }
            set { _priceUnitPosIni = value; }
        }

        public int PriceUnitLength
        {
            get { return _priceUnitLength; }
            set { _priceUnitLength = value; }
        }

        public int PriceUnitDecimalPosIni
        {
            get { return _priceUnitDecimalPosIni; }
            set { _priceUnitDecimalPosIni = value; }
        }

        public int PriceUnitDecimalLength
        {
            get { return _priceUnitDecimalLength; }
            set { _priceUnitDecimalLength = value; }
        }

        public int WarehousePosIni
        {
            get { return _warehousePosIni; }
            set { _warehousePosIni = value; }
        }

        public int WarehouseLength
        {
            get { return _warehouseLength; }
            set { _warehouseLength = value; }
        }

        public int SalesUnitPosIni
        {
            get { return _salesUnitPosIni; }
            set { _salesUnitPosIni = value; }
        }

        public int SalesUnitLength
        {
            get { return _salesUnitLength; }
            set { _salesUnitLength = value; }
        }

        /// <summary>
        /// MemberwiseClone is enough for a full copy because every field is a bool, an int or an
        /// immutable string. Adding a mutable reference field would make clones share it.
        /// </summary>
        public PDTDocumentDefinition Clone()
        {
            return (PDTDocumentDefinition)this.MemberwiseClone();
        }
    }
}
