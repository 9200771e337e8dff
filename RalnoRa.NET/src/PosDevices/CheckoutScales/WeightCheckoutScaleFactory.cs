/*
 * Maps an integer scale type code to a new instance of the matching scale class. Each call returns
 * a fresh object, so any serial port that a class creates lazily belongs to that one instance. An
 * unknown code returns null, and callers must check for that.
 */
namespace RalnoRa.PosDevices.CheckoutScales
{
  public static class WeightCheckoutScaleFactory
  {
    /// <summary>
    /// Creates a new weight checkout scale.
    /// </summary>
    /// <param name="type"></param>
    /// <returns>The instance representing the weight checkout scale.</returns>
    public static WeightCheckoutScale Create(int type)
    {
      // Codes 8 and 30 have no case and return null.
      switch (type)
      {
        case 1:
          return new Asep30();

        case 2:
          return new Ruby();

        case 3:
          return new Prix3Light();

        case 4:
          return new Prix3();

        case 5:
          return new DibaG();

        case 6:
          return new HoneyWell();

        case 7:
          return new MedinesPti();
        case 9:
          return new B0Checkout();

        case 10:
          return new Aviator7000();

        case 11:
          return new PC100();

        case 12:
          return new RubyDelta();

        case 13:
          return new DibaG310();

        case 14:
          return new UWEAM15K();

        case 15:
          return new MedinesPtiType0();

        case 16:
          return new DataValueCO1();

        case 17:
          return new DS700E();

        case 18:
          return new Tissot();

        case 19:
          return new PDII();

        case 20:
          return new GramXFOC();

        case 21:
          return new RubyLCD();

        case 22:
          return new RubyBA50();

        case 23:
          return new GenericScale();

        case 24:
          return new Ruby200S();

        case 25:
          return new Filizola();

        case 26:
          return new Minerva();

        // Codes 26 and 27 both create the same class.
        case 27:
          return new Minerva();

        case 28:
          return new KingshipKSP30();

        case 29:
          return new CASErPLUS();

        case 31:
          return new GRAMZFOC();

        case 32:
          return new RubyRK100();

        case 33:
          return new TISA();

        case 34:
          return new Continuous();

        case 35:
          return new ToledoProtocol();

        case 36:
          return new TISA2();

        case 37:
          return new ToledoProtocol2();

        case 38:
          return new DibalGSeries();

        case 39:
          return new BizerbaCS300();

        case 40:
          return new B0CheckoutContinuousMode();

        case 41:
          return new DibalGSeriesTisa();

        case 42:
          return new HoneyWell2();

        case 43:
          return new Baxtran();

        // Any code not listed, including zero and negative numbers, returns null.
        default:
          return null;
      }
    }
  }
}
