/*
 * Describes a barcode layout made of an optional prefix, a run of item-key characters, one segment
 * for each linked attribute and an optional check digit. The setters for the layout parts notify
 * listeners that the derived TotalLength and BarcodeMaskHolder have changed. Attribute ids are
 * resolved into attribute objects through a global dictionary by FillListAttributes. That method
 * must run after IdAttributes is set, or the derived values will not include those attributes.
 */
using MySqlConnector;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;




using Newtonsoft.Json.Linq;

using Dapper;

using RalnoRa.Utils;


namespace RalnoRa.Entities
{
    [DataSyncProvider(typeof(DataSync.Syncers.ItemAttributeBarcodeMaskSynchronizer))]
    public class ItemAttributeBarcodeMask : INotifyPropertyChanged
    {
        public int Id { get; set; }

        /// <summary>
        /// Setting the description raises no change notification, since neither derived property
        /// depends on it.
        /// </summary>
        string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
            }
        }

        string _prefix;
        public string Prefix
        {
            get
            {
                return _prefix;
            }
            set
            {
                _prefix = value;
                // Only the derived properties are announced, not Prefix itself, so a view bound to
                // Prefix is not told of the change.
                RaisePropertyChanged(nameof(TotalLength));
                RaisePropertyChanged(nameof(BarcodeMaskHolder));
            }
        }

        int _variableLength;
        public int VariableLength
        {
            get
            {
                return _variableLength;
            }
            set
            {
                _variableLength = value;
                RaisePropertyChanged(nameof(TotalLength));
                RaisePropertyChanged(nameof(BarcodeMaskHolder));
            }
        }

        bool _useCheckDigit;
        public bool UseCheckDigit
        {
            get
            {
                return _useCheckDigit;
            }
            set
            {
                _useCheckDigit = value;
                RaisePropertyChanged(nameof(TotalLength));
                RaisePropertyChanged(nameof(BarcodeMaskHolder));

            }
        }

        List<ItemAttribute> _attributes;
        public List<ItemAttribute> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = value;
                RaisePropertyChanged(nameof(TotalLength));
                RaisePropertyChanged(nameof(BarcodeMaskHolder));
            }
        }

        List<int> _idAttributes;
        /// <summary>
        /// Setting the ids does not rebuild Attributes; call FillListAttributes afterwards.
        /// </summary>
        public List<int> IdAttributes
        {
            get { return _idAttributes; }
            set { _idAttributes = value; }
        }

        /// <summary>
        /// Fill letters for the attribute segments, in attribute order, starting at B because A
        /// marks the variable part. BarcodeMaskHolder indexes this list by attribute position, so
        /// it covers 25 attributes.
        /// </summary>
        List<char> _listChar = new List<char>(){'B','C','D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T','U','V','W','X','Y','Z'};

        public ItemAttributeBarcodeMask()
        {
            // A new mask starts with a length of 1 and renders as "A".
            _variableLength = 1;
            _attributes = new List<ItemAttribute>();
            _idAttributes = new List<int>();
        }

        public int TotalLength
        {
            get
            {
                // For prefix "29", VariableLength 5, attributes of 2 and 3 digits and a check
                // digit, the total is 2+5+2+3+1 = 13.
                int totalLength = 0;
                // A prefix of only whitespace counts as zero characters here and is left out of
                // the mask.
                if (!string.IsNullOrWhiteSpace(Prefix))
                {
                    totalLength += Prefix.Length;
                }
                totalLength += VariableLength;
                if (UseCheckDigit)
                {
                    totalLength++;
                }
                if (Attributes != null)
                {
                    foreach (ItemAttribute attr in Attributes)
                    {
                        totalLength += attr.BarcodeDigits;
                    }
                }
                return totalLength;
            }
        }

        public int ItemKeyLength
        {
            get
            {
                // Counts the prefix and the variable part only; in the example above it gives 7.
                int totalLength = 0;
                if (!string.IsNullOrWhiteSpace(Prefix))
                {
                    totalLength += Prefix.Length;
                }
                totalLength += VariableLength;
                return totalLength;
            }
        }

        public void FillListAttributes()
        {
            // When the ids are null, the current attribute list is kept unchanged.
            if (_idAttributes != null)
            {
                // The list is rebuilt from scratch, and ids missing from the dictionary are
                // skipped. The field is written directly, so no change notification is raised.
                _attributes = new List<ItemAttribute>();
                foreach(int i in _idAttributes)
                {
                    if(GlobalVars.GlobalDicItemAttribute.ContainsKey(i))
                    {
                        _attributes.Add(GlobalVars.GlobalDicItemAttribute[i]);
                    }
                }
            }
        }

        public string BarcodeMaskHolder
        {
            get
            {
                // For the example above, the result is "29AAAAABBCCCX".
                string mask = "";
                if (!string.IsNullOrWhiteSpace(Prefix))
                {
                    mask += Prefix;
                }
                // A negative VariableLength makes this string constructor throw
                // ArgumentOutOfRangeException.
                mask += new string('A', VariableLength);

                if (Attributes != null)
                {                    
                    for (int i = 0; i < Attributes.Count; i++)
                    {
                        mask += new string(_listChar[i], Attributes[i].BarcodeDigits);
                    }
                }

                if (UseCheckDigit)
                {
                    mask += "X";
                }
                return mask;
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Raising an event with no subscribers does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
