using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Start
{
    /// <summary>
    /// Answers the data layer's questions without a screen: the base data of a new database is that
    /// of xd.ini's DemoBusinessModel, with no demo (the demos' contents are not part of the program).
    /// </summary>
    public class ConsoleLogicUI : ILogicUI
    {
        public DemoDataBE GetDemoData()
        {
            DemoDataBE demo = new DemoDataBE();
            demo.BusinessModelDemo = (BusinessModel)IniFile.DemoBusinessModel;
            demo.XDProgram = XDLicence.XDProgram;
            demo.DemoName = "";
            demo.DemoNumber = 0;
            System.Console.WriteLine("New database: base data of business model " + demo.BusinessModelDemo);
            return demo;
        }
    }
}
