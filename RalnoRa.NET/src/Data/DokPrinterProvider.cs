/*
 * Stores kitchen printer assignments in the DokPrinters table and offers the choices a setup
 * screen needs to fill them in: the configured driver names and the port names that fit a given
 * driver. Reads go through Fill, which turns each row into a DokPrinter and leaves members at
 * their defaults where a column is null. Save picks Insert or Update from the printer's Id. All
 * queries run on the one database object chosen at construction and use named parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO.Ports;
using System.Drawing.Printing;
using RalnoRa.Business;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.Data
{
    public class DokPrinterProvider
    {
        /// <summary>
        /// The database every query in this class runs on, fixed once in the constructor.
        /// </summary>
        private DbUniversal _currentDb;

        /// <summary>
        /// With no context given, the provider works on the result of Db.CurrentDatabase.Clone()
        /// rather than on the current database object itself; a passed context is used as is.
        /// </summary>
        public DokPrinterProvider(DbUniversal contex = null)
        {
            _currentDb = contex == null ? Db.CurrentDatabase.Clone() : contex;
        }

        /// <summary>
        /// Keys are the array positions, so a list of three driver names gives keys 0, 1 and 2. A
        /// null list gives an empty dictionary.
        /// </summary>
        public Dictionary<int, string> GetPrinterDrivers()
        {
            Dictionary<int, string> drivers = new Dictionary<int, string>();

            if (GlobalVars.KitchenPrintersDriversList != null)
            {
                for (int i = 0; i < GlobalVars.KitchenPrintersDriversList.Length; i++)
                {
                    drivers.Add(i, GlobalVars.KitchenPrintersDriversList[i]);
                }
            }

            return drivers;
        }

        /// <summary>
        /// A driver id found in both global lists gets the installed printer names first and then
        /// the port names. An id in neither list gets an empty list.
        /// </summary>
        public List<string> GetPrinterPorts(int driverId)
        {
            List<string> tmp = new List<string>();

            if (GlobalVars.KitchenPrintersOSDependable.Contains(driverId))
            {
                for (int i = 0; i < PrinterSettings.InstalledPrinters.Count; i++)
                {
                    tmp.Add(PrinterSettings.InstalledPrinters[i]);
                }
            }

            // The port candidates are fixed names plus the serial ports found on this machine.
            // They are not checked for a printer behind them.
            if (GlobalVars.KitchenPrintersDirectDependable.Contains(driverId))
            {
                foreach (string port in SerialPort.GetPortNames())
                {
                    tmp.Add(port);
                }

                // On the Windows platform ids this adds LPT1 to LPT5 and USB001 to USB005. Any
                // other platform gets /dev/usb/lp0 to lp4, /dev/usb0 to usb4 and /dev/lp0 to lp4,
                // which is 15 names.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32S ||
                    Environment.OSVersion.Platform == PlatformID.Win32Windows || Environment.OSVersion.Platform == PlatformID.WinCE)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        tmp.Add("LPT" + (i + 1));
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        tmp.Add("USB00" + (i + 1));
                    }
                }
                else
                {
                    for (int i = 0; i < 5; i++)
                    {
                        tmp.Add("/dev/usb/lp" + i);
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        tmp.Add("/dev/usb" + i);
                    }
                    for (int i = 0; i < 5; i++)
                    {
                        tmp.Add("/dev/lp" + i);
                    }
                }
            }

            return tmp;
        }

        public string GetDriverByDriverId(int driverId)
        {
            return new PrinterFixedBO().GetPrinterDriverString(driverId);
        }

        public List<DokPrinter> GetAllPrinters()
        {
            List<DokPrinter> printers = new List<DokPrinter>();

            string sql = "select * from DokPrinters";

            // Every row is mapped through Fill, so null columns leave the matching DokPrinter
            // members at their defaults.
            foreach (DataRow dr in _currentDb.GetDataTable(sql).Rows)
            {
                printers.Add(Fill(dr));
            }

            return printers;
        }

        public List<DokPrinter> GetTerminalPrinters(int terminalId)
        {
            List<DokPrinter> printers = new List<DokPrinter>();
            DbParameter[] parameters = {_currentDb.CreateParameter("@p_terminalId", terminalId) };
            string sql = "select * from DokPrinters where TerminalId = @p_terminalId";

            foreach (DataRow dr in _currentDb.GetDataTable(sql, parameters).Rows)
            {
                printers.Add(Fill(dr));
            }

            return printers;
        }

        public DokPrinter Get(int id)
        {
            DbParameter[] parameters = {_currentDb.CreateParameter("@p_id", id) };
            string sql = "select * from DokPrinters where Id = @p_id";

            // A missing id gives a null row, and then the method returns null rather than an empty
            // printer.
            DataRow row = _currentDb.GetDataRow(sql, parameters);
            if (row != null)
            {
                return Fill(row);
            }

            return null;
        }

        /// <summary>
        /// An Id of zero or below counts as new. For example, Id 0 goes to Insert and Id 7 goes to
        /// Update.
        /// </summary>
        public int Save(DokPrinter printer)
        {
            return Save(printer, printer.Id <= 0);
        }

        public int Save(DokPrinter printer, bool isNew)
        {
            if (isNew)
            {
                return Insert(printer);
            }

            return Update(printer);
        }

        public int Insert(DokPrinter printer)
        {
            string sql = @"insert into DokPrinters
                            (Id, Description, TerminalId, DriverId, Port)
                            values
                            (@p_id, @p_description, @p_terminalId, @p_driverId, @p_port);
                           SELECT LAST_INSERT_ID();";

            // A negative Id is sent as 0.
            DbParameter[] parameters = {
                                        _currentDb.CreateParameter("@p_id", printer.Id < 0 ? 0 : printer.Id),
                                        _currentDb.CreateParameter("@p_description", printer.Description),
                                        _currentDb.CreateParameter("@p_terminalId", printer.TerminalId),
                                        _currentDb.CreateParameter("@p_driverId", printer.DriverId),
                                        _currentDb.CreateParameter("@p_port", printer.Port)
                                       };

            // The trailing SELECT LAST_INSERT_ID() in the same command makes the scalar result the
            // id MySQL reports for this insert.
            object obj = _currentDb.ExecuteScalarCommand(sql, parameters);

            // If the scalar is null or doesn't parse as an int, printer.Id keeps its old value. A
            // printer saved with Id -1 then comes back as -1. On success the passed object's Id is
            // overwritten.
            if (obj != null && int.TryParse(obj.ToString(), out int id))
            {
                printer.Id = id;
            }

            return printer.Id;
        }

        public int Update(DokPrinter printer)
        {
            string sql = @"update DokPrinters
                           set  Description = @p_description, TerminalId = @p_terminalId, DriverId = @p_driverId, Port = @p_port
                           where Id = @p_id;";

            DbParameter[] parameters = {
                                        _currentDb.CreateParameter("@p_id", printer.Id),
                                        _currentDb.CreateParameter("@p_description", printer.Description),
                                        _currentDb.CreateParameter("@p_terminalId", printer.TerminalId),
                                        _currentDb.CreateParameter("@p_driverId", printer.DriverId),
                                        _currentDb.CreateParameter("@p_port", printer.Port)
                                       };
            // The return value of ExecuteCommand is passed back unchanged.
            return _currentDb.ExecuteCommand(sql, parameters);
        }

        public bool Delete(DokPrinter printer)
        {
            string sql = "delete from DokPrinters where Id = @p_id;";

            DbParameter[] parameters = { _currentDb.CreateParameter("@p_id", printer.Id) };
            // Any result other than -1 counts as success, so deleting an id that has no row also
            // returns true.
            return _currentDb.ExecuteCommand(sql, parameters) != -1;
        }

        private DokPrinter Fill(DataRow dr)
        {
            DokPrinter printer = new DokPrinter();

            if (!dr.IsNull("Id"))
            {
                // The value goes through its string form before the int conversion, so a stored
                // value whose text is not a whole number throws here.
                printer.Id = Convert.ToInt32(dr["Id"].ToString());
            }

            if (!dr.IsNull("Description"))
            {
                printer.Description = dr["Description"].ToString();
            }

            if (!dr.IsNull("TerminalId"))
            {
                printer.TerminalId = Convert.ToInt32(dr["TerminalId"]);
            }

            if (!dr.IsNull("DriverId"))
            {
                printer.DriverId = Convert.ToInt32(dr["DriverId"]);
            }

            if (!dr.IsNull("Port"))
            {
                printer.Port = dr["Port"].ToString();
            }

            return printer;
        }
    }
}
