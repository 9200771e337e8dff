/*
 * Builds a DataTable named ImportedTable, with string columns, from pasted text or from an
 * existing DataTable, exposes it as Source, and fingerprints its column names. Both Parse
 * overloads fill a fresh table, give blank or duplicate headers generated names, and replace
 * Source only on success. Any exception makes them return false and leaves the previous Source
 * untouched. GetHeaderHash reads Source, so it gives an empty string until a Parse call has
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

namespace RalnoRa.Framework
{
    public class SwiftImportDataSource
    {
        DataTable _source;

        public DataTable Source { get => _source; }

        /// <summary>
        /// Парсит данные, скопированные в буфер обмена
        /// </summary>
        public bool Parse(string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data))
                    return false;

                DataTable source = new DataTable();
                source.TableName = "ImportedTable";

                char[] sep = new[] { '\n' };
                // Lines are split on line feeds only, and the empty entries left by consecutive
                // breaks are dropped; the carriage return of CRLF text is trimmed below.
                List<string> lines = new List<string>(data.Split(sep, StringSplitOptions.RemoveEmptyEntries));
                bool header = true;
                foreach (string line in lines)
                {
                    // Only line-break characters are trimmed, so an empty first or last cell
                    // keeps its column position.
                    string l = line.TrimEnd('\r', '\n');
                    // Whitespace-only lines are skipped before the header flag is checked, so the
                    // first non-blank line becomes the header.
                    if (string.IsNullOrWhiteSpace(l))
                        continue;
                    if (l.EndsWith("\r"))
                        l = l.Substring(0, l.Length - "\r".Length);
                    // Cells are separated by tabs, and a carriage return left inside a line also
                    // ends a cell.
                    var columns = l.Split(new[] { '\r', '\t' });
                    DataRow row = source.NewRow();
                    if (header == true)
                    {
                        int i = 0;
                        foreach (string fieldName in columns)
                        {
                            // Example: the header "Name\tName\t\tAge" gives columns Name, Column
                            // 1, [BLANK2] and Age, where the number is the cell's position. If a
                            // generated name is already taken, Columns.Add throws and Parse
                            // returns false.
                            if (string.IsNullOrWhiteSpace(fieldName))
                                source.Columns.Add(string.Format("[BLANK{0}]", i));
                            else if (!source.Columns.Contains(fieldName))
                                source.Columns.Add(fieldName);
                            else
                                source.Columns.Add(string.Format("Column {0}", i));
                            i++;
                        }
                        header = false;
                    }
                    else
                    {
                        // A row with more cells than the header drops the extra cells; a shorter
                        // row leaves its trailing columns as DBNull.
                        for (int i = 0; i < columns.Length; i++)
                        {
                            if (i >= source.Columns.Count) // Если колонок больше, то просто не добавляем её
                                break;
                            row[i] = columns[i];
                        }
                        // Input with only a header line still succeeds, giving columns and no
                        // rows.
                        source.Rows.Add(row);
                    }
                }
                _source = source;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Загружает данные из таблицы
        /// </summary>
        public bool Parse(DataTable data)
        {
            try
            {
                if (data == null)
                    return false;

                DataTable source = new DataTable();
                source.TableName = "ImportedTable";

                int c = 0;
                foreach (DataColumn col in data.Columns)
                {
                    // Names are lowercased, then title-cased with a fixed en-US culture, so
                    // "CUSTOMER name" and "customer NAME" both become "Customer Name" and then
                    // fall under the duplicate rule below. c counts every source column, so
                    // generated names carry the column's position.
                    string fieldName = new CultureInfo("en-us", false).TextInfo.ToTitleCase(col.ColumnName.ToLower());
                    if (string.IsNullOrWhiteSpace(fieldName))
                        source.Columns.Add(string.Format("[BLANK{0}]", c));
                    else if (!source.Columns.Contains(fieldName))
                        source.Columns.Add(fieldName);
                    else
                        source.Columns.Add(string.Format("Column {0}", c));
                    c++;
                }

                foreach (DataRow row in data.Rows)
                    source.ImportRow(row);

                _source = source;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hashes the current header: the column names, in order, are serialized as a JSON array,
        /// encoded as UTF-16, hashed with MD5 and written as 32 lowercase hex digits with no
        /// dashes. Generated names such as [BLANK2] are part of the input, so reordering or
        /// renaming any column changes the result. Any exception, including a null Source, leaves
        /// the empty string.
        /// </summary>
        public string GetHeaderHash()
        {
            string hash = string.Empty;
            try
            {
                List<string> headers = new List<string>();
                foreach (DataColumn col in _source.Columns)
                    headers.Add(col.ColumnName);
                using (MD5 md5 = MD5.Create())
                {
                    hash = BitConverter.ToString(md5.ComputeHash(Encoding.Unicode.GetBytes(JsonConvert.SerializeObject(headers)))).Replace("-", "").ToLower();
                }
            }
            catch (Exception) { }
            return hash;
        }
    }
}
