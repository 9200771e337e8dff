/*
 * Lists table QR code identifiers fetched from the AirMenu API instead of from a database query.
 * The constructor loads the stored config and the table range. Refresh replaces the list, and
 * Values, GetValuesFromDataTable and SetValues all share that same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using RalnoRa.Entities;
using RalnoRa.Entities.AirMenu;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;

namespace RalnoRa.GC.Reports
{
    public class AirMenuTableUrlReport : ReportBase
    {
        public AirMenuTableUrlReport()
        {
            _config = new AirMenuConfig();
            // The fresh instance only supplies the keys used to load the stored config.
            _config = ConfigHelper.Load<AirMenuConfig>(_config.Id, _config.SecondaryId, false);
            InitialTable = 1;
            FinalTable = 1;
            // FinalTable stays 1 unless the division count is positive, so a count of 5 gives
            // tables 1 to 5.
            if (_config.EnterpriseData != null && _config.EnterpriseData.divisionCount > 0)
                FinalTable = _config.EnterpriseData.divisionCount;

        }

        public int InitialTable { get; set; }
        public int FinalTable { get; set; }
        public string EnterpriseId { get; set; }
        public AmJSONLogin Login
        {
            get { return _login; }
            set { _login = value; }
        }


        List<AirMenuTableUrl> _tables = new List<AirMenuTableUrl>();
        AirMenuConfig _config = new AirMenuConfig();
        AmJSONLogin _login;
        public override string Name => Language.Translate(43103);//qr codes

        public override IList Values => _tables;

        public override Type ValuesType => typeof(AirMenuTableUrl);

        public override ReportQuery GetQuery()
        {
            // There is no query because Refresh fetches the rows.
            return null;
        }

        public override IList GetValuesFromDataTable(DataTable data)
        {
            // The table is ignored, and the current list is returned.
            return _tables;
        }

        public override void SetValues(IList values)
        {
            // Any other IList type throws InvalidCastException.
            _tables = (List<AirMenuTableUrl>)values;
        }

        public override void Refresh()
        {
            AmJSONLogin login;
            // An explicitly set Login takes precedence over the configured login.
            login = _login ?? _config.LoginData;
            AirMenuAPI api = new AirMenuAPI(login.username, login.password,true);

            // An empty or whitespace EnterpriseId falls back to the configured one.
            if (!String.IsNullOrWhiteSpace(EnterpriseId))
                api.EnterpriseId = EnterpriseId;
            else
                api.EnterpriseId = _config.EnterpriseId;

            _tables = api.GetQRCodeIdentifiers();
        }
    }
}
