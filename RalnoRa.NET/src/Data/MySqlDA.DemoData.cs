using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public partial class MySqlDA
    {
        // Demo choices for a new database (ILogicUI.GetDemoData), read by InitializeDatabase and GetInitList.
        private DemoDataBE _demoData;
    }
}
