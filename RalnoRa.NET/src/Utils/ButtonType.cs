/*
 * Button kinds with explicit, contiguous values 0 to 41 in declaration order; none carries a
 * display name attribute, though EnumTypeConverter is attached.
 */
using System.ComponentModel;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Indicates a button type.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum ButtonType
    {
        Ok = 0,
        Cancel = 1,
        New = 2,
        Save = 3,
        Delete = 4,
        Edit = 5,
        Exit = 6,
        Print = 7,
        Keyboard = 8,
        Add = 9,
        Remove = 10,
        Find = 11,
        /// <summary>
        /// KeyboardWithText and FindWithText are separate values 12 and 13, not flags combined with
        /// Keyboard 8 or Find 11.
        /// </summary>
        KeyboardWithText = 12,
        FindWithText = 13,
        Copy = 14,
        Yes = 15,
        No = 16,
        Update = 17,
        AirMenu = 18,
        Calculator = 19,
        Help = 20,
        Empty = 21,
        EmptyAlternate = 22,
        Up = 23,
        Down = 24,
        Config = 25,
        Smartphone = 26,
        Dropbox = 27,
        Key = 28,
        Screen = 29,
        Money = 30,
        Email = 31,
        Printer = 32,
        Home = 33,
        License = 34,
        Lock = 35,
        ShortText = 36,
        TPA = 37,
        World = 38,
        EditBig = 39,
        FindSmall = 40,
        /// <summary>
        /// Qero closes the list at 41; appending after it keeps every existing number.
        /// </summary>
        Qero = 41
    }
}
