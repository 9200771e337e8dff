/*
 * Fills template placeholders such as <<Order.Total>> with values read from an object, producing
 * one filled subject and content per data item. A layout is first pre-processed: its text and
 * subject are scanned with regular expressions, and the matches are kept in a
 * PreProcessedEngineLayout that can be reused for many objects. Process then picks the data items
 * (each element of a List or ObservableCollection, whatever GetCorrectLayoutData derives, or the
 * object itself) and calls ReplaceVariables for each one. ReplaceVariables walks each
 * placeholder's dotted path through property descriptors and substitutes the value, formatted if
 * asked.
 */
namespace RalnoRa.Utils.Engines
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using RalnoRa.Framework;
    using RalnoRa.Utils.Printing;
    public static class Engine
    {

        /// <summary>
        /// Holds the type of the last layout given to Process(obj, layout, ...). Because the class
        /// is static, this value is shared by all callers. It starts as SMS.
        /// </summary>
        private static LayoutTypes _currentLayoutType = LayoutTypes.SMS;


        /// <summary>
        /// Process the layout in order to replace the variables by the formatted content
        /// </summary>
        /// <param name="obj">the object with the data to replace in the layout</param>
        /// <param name="layout">The layout with the template to process</param>
        public static Dictionary<object, EngineLayout> Process<T>(T obj, Printing.Layout layout)
        {
            // Passes null injectable data, so Parameter placeholders resolve to null and are
            // removed from the text.
            return Process(obj, layout, null);
        }

        public static Dictionary<object, EngineLayout> Process<T>(T obj, Printing.Layout layout, List<ReportPrintParameter> injectableData)
        {
            // Runs before the try, so a null layout fails here with a NullReferenceException and
            // not with the wrapped error below.
            _currentLayoutType = layout.LayoutType;
            Dictionary<object, EngineLayout> result = new Dictionary<object, EngineLayout>();

            try
            {
                TextLayout textLayout = new TextLayout();
                // FromStream loads the layout's stored content; its text and Subject feed the
                // string overload.
                textLayout.FromStream(layout);

                string text = textLayout.GetContentString();

                // The layout type decides whether HTML-encoded tags are recognised.
                result = Process(obj, text, textLayout.Subject, injectableData, layout.LayoutType);
            }
            catch (Exception ex)
            {
                string name = layout != null ? layout.Name : "";
                // Errors from loading or scanning the layout are rethrown with the layout name.
                // Failures while filling values are swallowed by the pre-processed overload, which
                // returns an empty result instead.
                throw new Exception("Error processing layout \"" + name + "\"", ex);
            }

            return result;
        }

        /// <summary>
        /// Process the layout in order to replace the variables by the formatted content
        /// </summary>
        /// <param name="obj">the object with the date to replace in the layout</param>
        /// <param name="text">The template text to process</param>
        public static Dictionary<object, EngineLayout> Process<T>(T obj, string text, string subject, List<ReportPrintParameter> injectableData, LayoutTypes currentLayoutType = LayoutTypes.SMS)
        {
            // Pre-processing runs on every call here. To fill one template for many objects, call
            // ProcessLayout once and use the PreProcessedEngineLayout overload.
            PreProcessedEngineLayout preProcessedLayout = ProcessLayout(text, subject, currentLayoutType);
            return Process(obj, preProcessedLayout, injectableData);
        }

        /// <summary>
        /// Process the layout in order to replace the variables by the formatted content
        /// </summary>
        /// <param name="obj">the object with the date to replace in the layout</param>
        /// <param name="processedLayout">The layout with the template to process</param>
        public static Dictionary<object, EngineLayout> Process<T>(T obj, PreProcessedEngineLayout processedLayout, List<ReportPrintParameter> injectableData)
        {
            //if order is an isntance type of List<<>>
            System.Type objType = obj.GetType();
            // obj must not be null: the GetType call just above runs outside the try, so a null
            // throws instead of giving an empty result.
            Dictionary<object, EngineLayout> result = new Dictionary<object, EngineLayout>();

            try
            {
                // Checks typeof(T) as well as the runtime type, so a value passed as
                // ObservableCollection<> is treated as a list too; a non-generic T (a report's
                // GenericReport) is not asked for its generic definition.
                if (objType.IsGenericType && (objType.GetGenericTypeDefinition() == typeof(List<>) || objType.GetGenericTypeDefinition() == typeof(System.Collections.ObjectModel.ObservableCollection<>) || (typeof(T).IsGenericType && typeof(T).GetGenericTypeDefinition() == typeof(System.Collections.ObjectModel.ObservableCollection<>))))
                {
                    // Each element becomes a result key. Dictionary.Add throws on a repeated
                    // element (the same reference, or equal by Equals), and the catch below turns
                    // that into an empty result.
                    foreach (object element in obj as IEnumerable)
                    {
                        // A fresh EngineLayout per element starts from the untouched template, so
                        // replacements never carry over between elements.
                        EngineLayout engineLayout = new EngineLayout(processedLayout.Subject, processedLayout.Content, processedLayout.HtmlContent);

                        if (processedLayout.ContentVars != null && processedLayout.ContentVars.Count > 0)
                        {
                            engineLayout.Content = ReplaceVariables(processedLayout.Content, processedLayout.ContentVars, element, processedLayout.HtmlContent, injectableData);
                        }

                        if (processedLayout.SubjectVars != null && processedLayout.SubjectVars.Count > 0)
                        {
                            // The subject is always filled as plain text, even when the content is
                            // Html.
                            engineLayout.Subject = ReplaceVariables(processedLayout.Subject, processedLayout.SubjectVars, element, false, injectableData);
                        }

                        result.Add(element, engineLayout);
                    }
                }
                else
                {
                    //then we need to use the 0 index item for methods (currently sending Email and SMS works with single layout methods)
                    object layoutReportData = GetCorrectLayoutData(obj);

                    // An enumerable result, such as the row list built from a DataView, gives one
                    // entry per element. Otherwise the single object is filled once and used as
                    // the key.
                    if (layoutReportData as IEnumerable != null)
                    {
                        foreach (object element in layoutReportData as IEnumerable)
                        {
                            EngineLayout engineLayout = new EngineLayout(processedLayout.Subject, processedLayout.Content, processedLayout.HtmlContent);
                            if (processedLayout.ContentVars != null && processedLayout.ContentVars.Count > 0)
                            {
                                engineLayout.Content = ReplaceVariables(processedLayout.Content, processedLayout.ContentVars, element, processedLayout.HtmlContent, injectableData);
                            }

                            if (processedLayout.SubjectVars != null && processedLayout.SubjectVars.Count > 0)
                            {
                                engineLayout.Subject = ReplaceVariables(processedLayout.Subject, processedLayout.SubjectVars, element, false, injectableData);
                            }

                            result.Add(element, engineLayout);
                        }
                    }
                    else
                    {

                        EngineLayout engineLayout = new EngineLayout(processedLayout.Subject, processedLayout.Content, processedLayout.HtmlContent);
                        if (processedLayout.ContentVars != null && processedLayout.ContentVars.Count > 0)
                        {
                            engineLayout.Content = ReplaceVariables(processedLayout.Content, processedLayout.ContentVars, layoutReportData, processedLayout.HtmlContent, injectableData);
                        }

                        if (processedLayout.SubjectVars != null && processedLayout.SubjectVars.Count > 0)
                        {
                            engineLayout.Subject = ReplaceVariables(processedLayout.Subject, processedLayout.SubjectVars, layoutReportData, false, injectableData);
                        }

                        result.Add(layoutReportData, engineLayout);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception here, such as a duplicate key or a failure inside
                // GetCorrectLayoutData, discards all entries filled so far and returns an empty
                // dictionary.
                return new Dictionary<object, EngineLayout>();
            }

            return result;
        }

        /// <summary>
        /// Pre processes the layout by doing all the tasks that are common all the times, like getting the variable de and valid the template
        /// </summary>
        /// <param name="layout">The layout to process</param>
        public static PreProcessedEngineLayout ProcessLayout(Layout layout)
        {
            PreProcessedEngineLayout processedLayout = new PreProcessedEngineLayout();
            try
            {
                TextLayout textLayout = new TextLayout();
                textLayout.FromStream(layout);

                string text = textLayout.GetContentString();

                // Delegates to the TextLayout overload, which reads the content string again
                // itself.
                return ProcessLayout(textLayout, layout.LayoutType);
            }
            catch (Exception ex)
            {
                string name = layout != null ? layout.Name : "";
                // The message carries the layout name, or an empty name when layout is null.
                throw new Exception("Error pre processing layout \"" + name + "\"", ex);
            }
        }

        public static PreProcessedEngineLayout ProcessLayout(TextLayout txtLayout, LayoutTypes layoutType)
        {
            PreProcessedEngineLayout processedLayout = new PreProcessedEngineLayout();
            try
            {
                string text = txtLayout.GetContentString();

                return ProcessLayout(text, txtLayout.Subject, layoutType);
            }
            catch (Exception ex)
            {
                throw new Exception("Error pre processing text  layout", ex);
            }
        }


        /// <summary>
        /// Builds the reusable pre-processed form. Text and subject are stored unchanged, together
        /// with the regex matches that ReplaceVariables later substitutes by their exact text.
        /// </summary>
        internal static PreProcessedEngineLayout ProcessLayout(string text, string subject, LayoutTypes currentLayoutType)
        {
            PreProcessedEngineLayout processedLayout = new PreProcessedEngineLayout();

            processedLayout.Content = text;
            processedLayout.Subject = subject;
            // Only Html layouts accept the encoded &lt;&lt; / &gt;&gt; markers as well as plain <<
            // and >>.
            processedLayout.HtmlContent = currentLayoutType== LayoutTypes.Html;

            //<<LayoutHeader.Remarks>>

            string left = GetLeftTag(processedLayout.HtmlContent, true);
            string right = GetRightTag(processedLayout.HtmlContent, true);
            // IgnorePatternWhitespace drops the spaces in this pattern, so the second alternative
            // reads: left tag, name, .Format(, one or more non-')' characters, ), right tag. For
            // example, <<Order.Total>> matches the first alternative.
            // <<Order.Date.Format(dd/MM/yyyy)>> fails the first alternative at '(' and matches the
            // second. In Html layouts, the tag groups also lose their spaces and accept either
            // &lt;&lt; or << (and &gt;&gt; or >>). Names may hold letters, digits, dots and
            // backticks.
            string regexMatch = string.Format("{0}[a-zA-Z0-9.`]*{1}|{0}[a-zA-Z0-9.`]* \\.Format\\( ([^)]+) \\){1}", left, right);


            // An empty text gives an empty collection, and Process then leaves the content as it
            // is.
            processedLayout.ContentVars = Regex.Matches(text, regexMatch, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            //if exists subject
            if (!string.IsNullOrEmpty(subject))
            {
                //<<LayoutHeader.Remarks>>
                regexMatch = string.Format("{0}[a-zA-Z0-9.]*{1}|{0}[a-zA-Z0-9.]* \\.Format\\(.*\\){1}", "<<", ">>");
                // SubjectVars is only assigned when there is a subject. Its pattern always uses
                // plain << and >>, allows no backtick, and lets the Format argument be any text,
                // as in <<Doc.Date.Format(d)>>.
                processedLayout.SubjectVars = Regex.Matches(subject, regexMatch, RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
            }

            return processedLayout;
        }
        /// <summary>
        /// With forRegex, returns an alternation group for building patterns. Otherwise it returns
        /// the literal tag used for stripping. Non-HTML layouts always get the plain tag.
        /// </summary>
        private static string GetLeftTag(bool html, bool forRegex)
        {
            if (html)
            {
                if (forRegex)
                {
                    return "(&lt;&lt; | <<)";
                }
                return "&lt;&lt;";
            }
            else
            {
                return "<<";
            }
        }
        /// <summary>
        /// Closing-tag counterpart of GetLeftTag, with the same html and forRegex rules.
        /// </summary>
        private static string GetRightTag(bool html, bool forRegex)
        {
            if (html)
            {
                if (forRegex)
                {
                    return "(&gt;&gt; | >>)";
                }
                return "&gt;&gt;";
            }
            else
            {
                return ">>";
            }
        }

        /// <summary>
        /// Turns the object given to Process into the data the template reads. A DataView becomes
        /// its table's list (via ToList), and a direct GenericReport subclass becomes one generated
        /// object. A List or ObservableCollection gives its element at index, and an empty list
        /// throws here. Anything else is returned unchanged.
        /// </summary>
        private static object GetCorrectLayoutData(object obj, int index = 0)
        {
            object outObj = null;

            Type objType = obj.GetType();

            if (objType == typeof(DataView))
            {
                outObj = (obj as DataView).Table.ToList(out objType);
            }
            else if (objType.BaseType == typeof(GenericReport))
            {

                // Only types whose direct base is GenericReport reach this branch; GenericReport
                // itself or a deeper subclass falls through to the later branches.
                GenericReport report = obj as GenericReport;
                //Dynamic Object Builder

                string typeNameHeader = report.Header.GetType().ToString().Replace("BE", "");
                // Keeps the text after the last dot. For example, Sales.InvoiceBE becomes
                // Sales.Invoice, with last dot 5 and length 13, so Substring(6, 13 - 5 - 1 = 7)
                // gives Invoice. Every BE in the full name is removed, not just a suffix.
                typeNameHeader = typeNameHeader.Substring(typeNameHeader.LastIndexOf('.') + 1, System.Math.Abs(typeNameHeader.LastIndexOf('.') - typeNameHeader.Length) - 1);

                string typeNameDetails = report.Details.GetType().ToString().Replace("]", "").Replace("BE", "");
                // For a details type printed as System.Collections.Generic.List`1[Sales.LineBE],
                // removing ] and BE leaves ...List`1[Sales.Line, and the text after the last dot
                // is Line.
                typeNameDetails = typeNameDetails.Substring(typeNameDetails.LastIndexOf('.') + 1, System.Math.Abs(typeNameDetails.LastIndexOf('.') - typeNameDetails.Length) - 1);

                //create a new list
                List<KeyValuePair<string, System.Type>> list = report.Header.GetType().GetProperties().Select(x => new KeyValuePair<string, System.Type>(x.Name, x.PropertyType)).ToList();
                // The list holds every header property name and type, plus one entry for the
                // details named typeNameDetails.
                list.Add(new KeyValuePair<string, System.Type>(typeNameDetails, report.Details.GetType()));
                DynamicObjectBuilder dynamicType = new DynamicObjectBuilder(list, typeNameHeader);
                object newObjContaner = dynamicType.GetNewInstance();


                for (int i = 0; i < list.Count; i++)
                {
                    // Header values are copied one at a time; the details entry is skipped here
                    // and set after the loop.
                    if (list[i].Key != typeNameDetails)
                    {
                        System.Reflection.PropertyInfo aux = dynamicType.GeneratedType.GetProperty(list[i].Key);
                        object value;
                        {
                            var propInfo = report.Header.GetType().GetProperty(list[i].Key);
                            var indexParams = propInfo.GetIndexParameters();
                            if (indexParams.Length > 0)
                            {
                                // For an indexed property, the index parameters' own names are
                                // passed as the index values.
                                var parameters = indexParams.Select(x => x.Name).ToArray();
                                value = propInfo.GetValue(report.Header, parameters);
                            }
                            else
                            {
                                value = propInfo.GetValue(report.Header, null);
                            }
                        }



                        aux.SetValue(newObjContaner, value, null);
                    }

                }

                // The details go into the property named typeNameDetails, so a template can reach
                // them through that name.
                dynamicType.GeneratedType.GetProperty(typeNameDetails).SetValue(newObjContaner, report.Details, null);


                outObj = newObjContaner;


                if (report.HeaderVars != null)
                {
                    // HeaderVars pairs are only written to the console; they do not become
                    // properties of the generated object.
                    foreach (KeyValuePair<string, object> item in report.HeaderVars)
                    {
                        Console.WriteLine("item.Key: " + item.Key + " + item.Value: " + item.Value);
                    }
                }

            }
            else if (objType.IsGenericType)
            {
                if (objType.GetGenericTypeDefinition() == typeof(List<>) || objType.GetGenericTypeDefinition() == typeof(System.Collections.ObjectModel.ObservableCollection<>))
                {
                    outObj = (obj as IList)[index];
                }
                else
                {
                    outObj = obj;
                }
            }
            else
            {
                outObj = obj;
            }

            return outObj;
        }
        /// <summary>
        /// Replaces each match in source in turn and returns the text. Any exception stops the loop
        /// and returns source with only the replacements made so far.
        /// </summary>
        private static string ReplaceVariables(string source, MatchCollection matches, object item, bool html, List<ReportPrintParameter> injectableData)
        {
            object objValue = null;
            try
            {
                for (int i = 0; i < matches.Count; i++)
                {
                    string valueToBeReplaced = matches[i].Value;
                    string cleanStr;

                    if (html)
                    {
                        // Both encoded and plain tags are stripped, because the Html pattern
                        // accepts either kind. For example, &lt;&lt;Client.Name&gt;&gt; becomes
                        // Client.Name.
                        cleanStr = valueToBeReplaced.Replace(GetLeftTag(true, false), string.Empty).Replace(GetLeftTag(false, false), string.Empty)
                                                              .Replace(GetRightTag(true, false), string.Empty).Replace(GetRightTag(false, false), string.Empty);
                    }
                    else
                    {
                        cleanStr = valueToBeReplaced.Replace(GetLeftTag(false, false), string.Empty).Replace(GetRightTag(false, false), string.Empty);
                    }

                    //Checking if use format
                    string newProperty = string.Empty;
                    var useFormat = cleanStr.IndexOf(".format", 0, StringComparison.InvariantCultureIgnoreCase);
                    string format;
                    if (useFormat >= 0)
                    {
                        // Skips the 8 characters of .Format( and the closing ). Example: for
                        // Order.Date.Format(dd/MM/yyyy) (29 characters), useFormat is 10, so
                        // Substring(18, 29 - 10 - 9 = 10) gives dd/MM/yyyy.
                        format = cleanStr.Substring(useFormat + 8, cleanStr.Length - useFormat - 9);
                    }
                    else
                    {
                        format = null;
                    }

                    // The first segment only picks the root. XDLicence, CompanyInfo, CurrentUser
                    // and Parameter (case-insensitive) are fixed sources, and any other word means
                    // the current item. So <<Order.Total>> and <<X.Total>> both read item.Total.
                    string[] props = cleanStr.Split('.');
                    //add special ability to get values that are in the XDLicence, to work on the loging custom layout
                    if (props[0].Equals("XDLicence", StringComparison.InvariantCultureIgnoreCase))
                    {
                        objValue = XDLicence.GetObject();
                    }
                    else if (props[0].Equals("CompanyInfo", StringComparison.InvariantCultureIgnoreCase))
                    {
                        objValue = GlobalVars.GlobalXConfigBE.CompanyInformation;
                    }
                    else if (props[0].Equals("CurrentUser", StringComparison.InvariantCultureIgnoreCase))
                    {
                        objValue = SystemSettings.CurrentUser;
                    }
                    else if (props[0].Equals("Parameter", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Console.WriteLine();

                        // Matches the last segment against Caption exactly and case-sensitively.
                        // With no list or no match, the value is null and the placeholder is
                        // removed.
                        objValue = injectableData?.FirstOrDefault(x => x.Caption == props[props.Length - 1]);// properties in injectableData
                    }
                    else
                    {
                        objValue = item;
                    }

                    for (int j = 1; objValue != null && j < props.Length; j++)
                    {
                        string prop = props[j];
                        if (objValue is ReportPrintParameter)
                        {
                            // Once the current value is a ReportPrintParameter, the segment name
                            // is ignored and Value is read. So <<Parameter.StartDate>> yields that
                            // parameter's Value.
                            prop = "Value";
                        }

                        // ignoreCase is false, so segment names must match property names in exact
                        // case.
                        PropertyDescriptor descriptor = TypeDescriptor.GetProperties(objValue).Find(prop, false);

                        if (descriptor != null)
                        {
                            objValue = descriptor.GetValue(objValue);
                        }
                        else
                        {
                            // When no property matches, the previous and current segments are
                            // tried as one dotted name. If that also fails, the value is kept and
                            // the walk moves on. This is why an unmatched segment such as
                            // Format(dd/MM/yyyy) leaves the value from the segment before it.
                            prop = props[j-1] + "." + prop;
                            descriptor = TypeDescriptor.GetProperties(objValue).Find(prop, false);
                            if (descriptor != null)
                            {
                                objValue = descriptor.GetValue(objValue);
                            }
                        }
                    }
                    // A null at any step ends the walk, and the placeholder is then replaced by an
                    // empty string.
                    if (objValue != null)
                    {
                        if (string.IsNullOrWhiteSpace(format))
                        {
                            if (objValue is Bitmap image)
                            {
                                using (MemoryStream ms = new MemoryStream())
                                {
                                    // Images are inserted as Base64 PNG text, with no data:
                                    // prefix.
                                    image.Save(ms, ImageFormat.Png);
                                    newProperty = Convert.ToBase64String(ms.ToArray());
                                }
                            }
                            else
                            {
                                newProperty = objValue.ToString();
                            }
                        }
                        else
                        {
                            // For example, format dd/MM/yyyy becomes
                            // string.Format("{0:dd/MM/yyyy}", value), which uses the current
                            // culture.
                            newProperty = string.Format("{0:" + format + "}", objValue);
                        }

                        // String.Replace swaps every occurrence, so a placeholder repeated in the
                        // text is filled at once, and later matches of the same text find nothing
                        // left to replace.
                        source = source.Replace(valueToBeReplaced, newProperty);
                    }
                    else
                    {
                        source = source.Replace(valueToBeReplaced, string.Empty);
                    }
                }
            }
            catch (Exception) { }

            return source;
        }
    }
}
