/*
 * Bit-flag set of data operations, so values combine: Create | Update gives 5, and Insert equals
 * Create.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.Framework
{
    [Flags]
    [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
    public enum DataOperations
    {
        [EnumDisplayName(39912)]
        Create = 1,
        [EnumDisplayName(39913)]
        Read = 2,
        [EnumDisplayName(39914)]
        Update = 4,
        [EnumDisplayName(39915)]
        Delete = 8,
        /// <summary>
        /// PartialUpdate is the only flag without a display-name key.
        /// </summary>
        PartialUpdate = 16,
        /// <summary>
        /// The name the report library gives Create.
        /// </summary>
        Insert = Create,
    }
}
