// Stand-in for a Filizola checkout scale (RalnoRa.NET's PosDevices/CheckoutScales/Filizola.cs, scale type 25) on the
// pseudo-terminal of CheckoutScale: each ENQ is answered with STX, the gross weight (Weight, the load put on the scale)
// and the tare, in grams as 7 digits each and separated by a blank, then ETX.
namespace Stubs.CheckoutScale
{
    public class FilizolaScale : CheckoutScale
    {
        public decimal Tare { get; set; }

        public FilizolaScale(decimal weight, decimal tare) : base(weight)
        {
            Tare = tare;
        }

        protected override string Frame()
        {
            return "\u0002" + ((long)(Weight * 1000)).ToString("0000000") + " " + ((long)(Tare * 1000)).ToString("0000000") + "\u0003";
        }
    }
}
