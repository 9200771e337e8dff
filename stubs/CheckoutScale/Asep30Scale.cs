// Stand-in for an Asep30 checkout scale (RalnoRa.NET's PosDevices/CheckoutScales/Asep30.cs, scale type 1) on the
// pseudo-terminal of CheckoutScale: each '$' (0x24) the driver sends is answered with the weight (Weight, the load put
// on the scale) in kilograms as "ddd.ddd", then CR, the reading the driver looks for in the reply. The frame comes at
// the speed of a 9600 baud line, one character a millisecond.
using System.Globalization;

namespace Stubs.CheckoutScale
{
    public class Asep30Scale : CheckoutScale
    {
        public Asep30Scale(decimal weight) : base(weight)
        {
        }

        protected override byte Request => 0x24;

        protected override int CharacterTime => 1;

        protected override string Frame()
        {
            return Weight.ToString("000.000", CultureInfo.InvariantCulture) + "\r";
        }
    }
}
