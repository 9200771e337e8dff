using System;
using System.ComponentModel;

namespace RalnoRa.Utils.Engines
{
    /// <summary>
    /// Describes one variable as a tree-view node. Nodes link to their parents through Key and
    /// ParentKey, and the tree finds those properties by the names that KeyFieldName and
    /// ParentFieldName return.
    /// </summary>
    public class TextVariable : ITreeView
    {
        /// <summary>
        /// VariableType and the ExampleValue setter share this field, so assigning a non-null
        /// example value replaces any type set earlier.
        /// </summary>
        private Type _type = null;
        private object _exampleValue = null;
        public string Caption { get; set; }
        public Type VariableType { get { return _type; } set { _type = value; } }
        public Type GenericType { get; set; }
        public System.Uri Icon
        {
            get
            {
                // An icon is built only when the default program is GC; in every other case Icon
                // returns null, whatever the variable's type.
                if (XDLicence.DefaultXDProg == License.XDProg.GC)
                {
                    // The folder image is the fallback. It stays when _type is null, or when the
                    // type name matches no case below and the type is not an enum.
                    Uri result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/folder.png");
                    if (_type != null)
                    {
                        // Matching uses the lowercased Type.Name, so System.Int32 becomes "int32"
                        // and gets the number icon. Generic types carry an arity suffix (List<T>
                        // is "list`1"), so they reach the default branch.
                        switch (_type.Name.ToLower())
                        {
                            case "string":
                            case "guid":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/text.png");
                                break;
                            case "double":
                            case "decimal":
                            case "int":
                            case "int16":
                            case "int32":
                            case "int64":
                            case "float":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/number.png");
                                break;
                            case "date":
                            case "datetime":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/date.png");
                                break;
                            case "bool":
                            case "boolean":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/boolean.png");
                                break;
                            case "bitmap":
                            case "image":
                            case "bitmapimage":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/picture.png");
                                break;
                            case "ilist":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/list.png");
                                break;
                            case "idictionary":
                                result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/dictionary.png");
                                break;
                            default:
                                // Enums share the text icon with strings and Guids.
                                if (_type.IsEnum)
                                {
                                    result = new Uri("pack://application:,,,/RalnoRa.GC.HtmlEngine;component/Resources/Images/text.png");
                                }
                                break;
                        }
                    }

                    return result;
                }
                return null;
            }
        }
        public string Key { get; set; }
        public string ParentKey { get; set; }
        public object ExampleValue
        {
            get
            {
                return _exampleValue;
            }
            set
            {
                _exampleValue = value;
                if (_exampleValue != null)
                {
                    _type = _exampleValue.GetType();
                }
            }
        }
        public bool IsFolder { get; set; }
        /// <summary>
        /// Always true, so search is offered for every variable tree.
        /// </summary>
        public bool AllowTreeViewSearch { get { return true; } }
        public string KeyFieldName { get { return nameof(Key); } }
        public string ParentFieldName { get { return nameof(ParentKey); } }
        /// <summary>
        /// Fixed to self-reference, pairing with the Key and ParentKey field names above.
        /// </summary>
        public TreeDerivationMode DerivationMode { get { return TreeDerivationMode.Selfreference; } }
    }
}
