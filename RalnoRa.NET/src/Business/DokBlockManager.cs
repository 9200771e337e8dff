using System;

namespace RalnoRa.Business
{
    /// <summary>
    /// Reads which blocks of a report a layout turns on or off. A layout region
    /// "[$NAME],value" (the value of SET=[$NAME],value) names a member of TEnum, by its name or by
    /// its number, and a value: TRUE, S, SIM, YES, Y or a number other than 0 turn it on.
    /// </summary>
    public class DokBlockManager<TEnum> where TEnum : struct
    {
        /// <summary>
        /// The member the region names and its value; a region naming no member of TEnum gives
        /// default(TEnum) and false.
        /// </summary>
        public (TEnum, bool) GetEnumFromRegionExpression(string regionExpression)
        {
            if (string.IsNullOrWhiteSpace(regionExpression))
            {
                return (default(TEnum), false);
            }

            string name = regionExpression;
            string value = string.Empty;
            int commaPosition = regionExpression.IndexOf(',');
            if (commaPosition >= 0)
            {
                name = regionExpression.Substring(0, commaPosition);
                value = regionExpression.Substring(commaPosition + 1);
            }

            name = name.Trim();
            if (name.StartsWith("[$") && name.EndsWith("]"))
            {
                name = name.Substring(2, name.Length - 3).Trim();
            }

            TEnum block;
            if (!Enum.TryParse(name, true, out block) || !Enum.IsDefined(typeof(TEnum), block))
            {
                return (default(TEnum), false);
            }

            return (block, IsOn(value.Trim()));
        }

        private static bool IsOn(string value)
        {
            switch (value.ToUpperInvariant())
            {
                case "TRUE":
                case "S":
                case "SIM":
                case "YES":
                case "Y":
                    return true;
            }
            int number;
            return int.TryParse(value, out number) && number != 0;
        }
    }
}
