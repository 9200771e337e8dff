using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public partial interface ISqlDA
    {
        /// <summary>Creates or upgrades the database structure and base data.</summary>
        void InitializeDatabase(ILogicUI logicUI);
        void InitializeDatabase(ILogicUI logicUI, bool skipWindows);
    }
}
