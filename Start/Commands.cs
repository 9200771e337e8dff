/*
 * Runs three console commands. "import" reads a UBL supplier invoice through UblImporters and
 * prints its header and lines. "report" finds a report class by name, builds it with default
 * constructor arguments, sets parameters from name=value words, refreshes it, and prints its rows
 * or chart series. "reports-for" lists the reports ReportManager offers for an entity class. Field
 * reads one named value from a row, whether it is a DataRowView, a DataRow, a property path, or
 * custom values.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Utils;
using RalnoRa.Utils;

namespace RalnoRa.Start
{
    public static partial class Program
    {
        /// <summary>import FILE.xml: reads a supplier invoice (UBL) the way the import of the purchase screen did.</summary>
        private static void Import(string[] words)
        {
            if (words.Length < 2)
            {
                Console.WriteLine("Usage: import FILE.xml");
                return;
            }
            // UblImporters asks FileChooserDispatcher for a file, and this chooser returns
            // words[1], so the importer reads that path without a dialog. Nothing here resets the
            // chooser afterwards.
            FileChooserDispatcher.SetDispatcherClient(new ConsoleFileChooser(words[1]));
            RalnoRa.Business.Document.ImportedDocumentInfo document;
            try
            {
                document = new UblImporters().Import();
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.IO.IOException)
            {
                // Not a UBL invoice (the serializer names the root it did not expect), or no such file.
                Log.Write(ex);
                Console.WriteLine("Import failed: " + ex.Message + (ex.InnerException != null ? " " + ex.InnerException.Message : ""));
                return;
            }
            // The importer leaves DueDate at default(DateTime) when the invoice has none, so that
            // case prints 0001-01-01.
            Console.WriteLine("Document " + document.DocumentNumber + " of " + document.CreationDate.ToString("yyyy-MM-dd") + ", due " + document.DueDate.ToString("yyyy-MM-dd"));
            Console.WriteLine("Supplier: " + (document.Entity == null ? "none with this VAT number" : document.Entity.KeyId + " " + document.Entity.Name));
            foreach (var line in document.Details)
                Console.WriteLine("  " + line.KeyId + "\t" + line.Description + "\t" + line.Quantity.ToString(CultureInfo.InvariantCulture) + "\t" + line.NetPrice.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// report CLASS [name=value ...]: runs a report with its parameters and prints its columns and
        /// rows (a chart: its series). With no values, lists the report's parameters (one without parameters runs).
        /// </summary>
        private static void RunReport(string[] words)
        {
            if (words.Length < 2)
            {
                Console.WriteLine("Usage: report CLASS [name=value ...]");
                return;
            }
            // The match is on the simple class name, ignoring case. If both scanned assemblies
            // hold a report with that name, the first one found is used.
            Type type = ReportTypes().FirstOrDefault(t => string.Equals(t.Name, words[1], StringComparison.OrdinalIgnoreCase));
            if (type == null)
            {
                Console.WriteLine("No report " + words[1]);
                return;
            }
            // A constructor whose arguments all have defaults; a report that needs arguments is
            // opened by its screen (a document, an entity type) and is not run from here.
            ConstructorInfo constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
            // With no constructor usable here, the command prints each constructor's parameter
            // types instead, e.g. "(Entity, Int32)".
            if (constructor == null)
            {
                Console.WriteLine("Report " + type.Name + " is opened with " + string.Join(", ", type.GetConstructors().Select(c => "(" + string.Join(", ", c.GetParameters().Select(p => p.ParameterType.Name)) + ")")));
                return;
            }
            ReportBase report;
            try
            {
                // Each optional parameter gets its declared default. An exception thrown inside
                // the constructor arrives wrapped in TargetInvocationException, so the inner
                // exception is what gets logged and shown.
                report = (ReportBase)constructor.Invoke(constructor.GetParameters().Select(p => p.DefaultValue).ToArray());
            }
            catch (TargetInvocationException ex)
            {
                Log.Write(ex.InnerException);
                Console.WriteLine("Report failed: " + ex.InnerException.Message);
                return;
            }
            var parameters = report.ParameterGroups.SelectMany(g => g.Parameters).ToList();
            // Given only the class name, a report that has parameters is listed rather than run.
            // Each line shows the name, the placeholder and the current value.
            if (words.Length == 2 && parameters.Count > 0)
            {
                foreach (var p in parameters)
                    Console.WriteLine(p.Name + "\t" + p.ParamHolder + "\t" + p.Value);
                return;
            }
            foreach (string pair in words.Skip(2))
            {
                // The split is at the first '=', so "top=10" gives name "top" and value "10", and
                // "a=b=c" gives name "a" and value "b=c". A word without '=' gets an empty value.
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                // A word may give the parameter's name or its placeholder without the leading '@',
                // so "p_top" matches "@p_top". An unknown name or a bad value ends the command
                // before the report runs.
                var parameter = parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals((p.ParamHolder ?? "").TrimStart('@'), name, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                {
                    Console.WriteLine("No parameter " + name);
                    return;
                }
                try
                {
                    SetTyped(parameter, value);
                }
                catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
                {
                    Console.WriteLine("Not a valid value for " + name + " (dates as yyyy-MM-dd): " + value);
                    return;
                }
            }
            try
            {
                // Refresh runs the report with the parameters set above. Any failure is logged and
                // ends the command.
                report.Refresh();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                Console.WriteLine("Report failed: " + ex.Message);
                return;
            }
            Console.WriteLine(report.Title);
            // A chart report prints only its series after the title, with no columns or rows.
            if (report is ChartReport)
            {
                PrintSeries(((ChartReport)report).Series);
                return;
            }
            if (report is PivotReportBase)
            {
                // A pivot report has no columns: its fields give the names of the row values.
                var fields = ((PivotReportBase)report).Fields;
                Console.WriteLine(string.Join("\t", fields.Select(f => string.IsNullOrEmpty(f.Caption) ? f.FieldName : f.Caption)));
                foreach (object row in report.Values)
                    Console.WriteLine(string.Join("\t", fields.Select(f => Field(row, f.FieldName))));
                return;
            }
            // Only visible columns print. Each header is the caption, or the field name when the
            // caption is empty.
            var columns = report.Columns.Where(c => c.Visible).ToList();
            Console.WriteLine(string.Join("\t", columns.Select(c => string.IsNullOrEmpty(c.FieldCaption) ? c.FieldName : c.FieldCaption)));
            foreach (object row in report.Values)
                Console.WriteLine(string.Join("\t", columns.Select(c => Field(row, c.FieldName))));
            // A chart with a table charts the row the screen selected: here the first.
            var chartTable = report as ChartTableReport;
            // The extra chart is printed only when there is at least one row to select.
            if (chartTable != null && report.Values.Count > 0)
            {
                chartTable.SelectedRow = report.Values[0];
                chartTable.RefreshChart();
                PrintSeries(chartTable.Series);
            }
        }

        private static void PrintSeries(System.Collections.Generic.List<ChartSeries> series)
        {
            foreach (var s in series ?? new System.Collections.Generic.List<ChartSeries>())
            {
                Console.WriteLine(s.DisplayName);
                // Points come from DataSource when it is set, otherwise from Values. Each point
                // prints its argument member and its value member.
                foreach (object point in (IEnumerable)s.DataSource ?? s.Values)
                    Console.WriteLine("  " + Field(point, s.ArgumentDataMember) + "\t" + Field(point, s.ValueDataMember));
            }
        }

        /// <summary>reports-for TYPE: the reports the program offers for an entity type (Entity, ItemBE, ...).</summary>
        private static void ReportsFor(string[] words)
        {
            // The lookup is an exact, case-sensitive simple name among the types of the assembly
            // holding GlobalVars. A missing word or an unknown name prints the usage line.
            Type type = words.Length < 2 ? null : typeof(GlobalVars).Assembly.GetTypes().FirstOrDefault(t => t.Name == words[1]);
            if (type == null)
            {
                Console.WriteLine("Usage: reports-for TYPE (an entity class, e.g. Entity or ItemBE)");
                return;
            }
            // Distinct keeps each report type to a single printed line.
            foreach (Type t in ReportManager.GetReports(type).Distinct())
                Console.WriteLine(t.Name);
        }

        private static Type[] ReportTypes()
        {
            // Collects every concrete, non-generic ReportBase subclass from two assemblies: the
            // one declaring ReportBase and the one declaring WidgetServices.
            return new[] { typeof(ReportBase).Assembly, typeof(RalnoRa.GC.Widgets.WidgetServices).Assembly }
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(ReportBase).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
                .ToArray();
        }

        /// <summary>Sets the typed value of a parameter from its text (dates as yyyy-MM-dd).</summary>
        private static void SetTyped(ReportParameter parameter, string text)
        {
            // This picks the Value property declared by the parameter's own subclass, which
            // carries the typed value, not the one on ReportParameter itself.
            PropertyInfo value = parameter.GetType().GetProperties().First(p => p.Name == "Value" && p.DeclaringType != typeof(ReportParameter));
            // Nullable types are unwrapped, so text "5" for an int? property converts to int 5.
            Type type = Nullable.GetUnderlyingType(value.PropertyType) ?? value.PropertyType;
            object typed;
            // Dates must be exactly yyyy-MM-dd. Enums parse by name, ignoring case. Anything else
            // goes through Convert.ChangeType with the invariant culture, so "1.5" is one and a
            // half.
            if (type == typeof(RalnoRa.Framework.Date))
                typed = new RalnoRa.Framework.Date(DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            else if (type == typeof(DateTime))
                typed = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            else if (type.IsEnum)
                typed = Enum.Parse(type, text, true);
            else
                typed = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            value.SetValue(parameter, typed);
        }

        private static string Field(object row, string name)
        {
            object value;
            // DataRowView and DataRow rows are indexed by column name.
            if (row is DataRowView)
                value = ((DataRowView)row)[name];
            else if (row is DataRow)
                value = ((DataRow)row)[name];
            else if (name.Contains("."))
            {
                // A column bound to a member of a record ("Customer.KeyId").
                int dot = name.IndexOf('.');
                // For "Customer.KeyId" this reads the Customer property, then recurses on the
                // inner object with "KeyId". A missing property or a null owner prints an empty
                // string.
                PropertyInfo owner = row.GetType().GetProperty(name.Substring(0, dot), Type.EmptyTypes);
                object inner = owner == null ? null : owner.GetValue(row);
                return inner == null ? "" : Field(inner, name.Substring(dot + 1));
            }
            else
            {
                PropertyInfo property = row.GetType().GetProperty(name, Type.EmptyTypes);
                // With no such property, an ExtendableObject is read from its CustomValues by
                // name. Any other row gives null, which Convert.ToString prints as an empty
                // string.
                value = property != null ? property.GetValue(row) : (row is RalnoRa.Entities.ExtendableObject ? ((RalnoRa.Entities.ExtendableObject)row).CustomValues[name] : null);
            }
            // The invariant culture makes decimals print with '.', whatever the machine's
            // settings.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The file the command names stands for the file the open dialog of the screens gave.</summary>
        private class ConsoleFileChooser : RalnoRa.Interfaces.IFileChooserDispatcher
        {
            /// <summary>
            /// The same path is returned from both the open and the save dialog calls, whatever
            /// folder, name or filter the caller passes.
            /// </summary>
            private readonly string _file;

            public ConsoleFileChooser(string file)
            {
                _file = file;
            }

            public string ShowOpenFileDialog(string folderPath, string fileName, string extensionFilter)
            {
                return _file;
            }

            public string ShowSaveFileDialog(string folderPath, string fileName, string extensionFilter)
            {
                return _file;
            }
        }
    }
}
