using System;
using System.Numerics;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Compares two keys as numbers when both are whole numbers ("2" before "10"), otherwise as
    /// text; a numeric key comes before a text one.
    /// </summary>
    public class StringAsIntegerComparer
    {
        private readonly string _x;
        private readonly string _y;

        public StringAsIntegerComparer(string x, string y)
        {
            _x = x;
            _y = y;
        }

        public int StringNumberCompare()
        {
            BigInteger numberX, numberY;
            bool isNumberX = BigInteger.TryParse(_x == null ? null : _x.Trim(), out numberX);
            bool isNumberY = BigInteger.TryParse(_y == null ? null : _y.Trim(), out numberY);

            if (isNumberX && isNumberY)
            {
                return numberX.CompareTo(numberY);
            }
            if (isNumberX != isNumberY)
            {
                return isNumberX ? -1 : 1;
            }
            return string.Compare(_x, _y, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
