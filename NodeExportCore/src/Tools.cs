/*
 * Writes an object's properties as child XML elements by reflection, in the order the caller's
 * collection enumerates them. Callers pass either a dictionary keyed by property name holding an
 * element name and a format string, or a list of FieldInfo entries tied to columns whose Enabled
 * flag decides between the value and an empty element. Both paths turn the value into text through
 * the private format method, which picks a conversion by property type and format string.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using XTCore.Access;


namespace NodeExportCore
{
    public static class Tools
    {
        private const string SPECIALFIELDNAME = @"^.*\<(.*)\>.*$";

        /// <summary>
        /// Describes one exported property: ColumnID indexes the AccColumnList, PropName is read by
        /// reflection, XmlPropName names the element and format goes to the format method.
        /// </summary>
        public struct FieldInfo
        {
            public int ColumnID;
            public string PropName;
            public string XmlPropName;
            public string format;
        }

        /// <summary>
        /// Item1 of each dictionary value is the element name and Item2 the format string; a null
        /// dictionary throws ApplicationException.
        /// </summary>
        public static void AddObjectXML(object obj, XElement root, Dictionary<string, Tuple<string, string>> dict)
        {
            if (dict == null)
            {
                throw new ApplicationException(string.Format("Dictionary to process class fields for class {0} not found", obj.GetType()));
            }

            foreach (var item in dict)
            {
                PropertyInfo pi = obj.GetType().GetProperty(item.Key);
                object val = pi.GetValue(obj);
                val = format(pi, obj, item.Value.Item2);
                root.Add(new XElement(item.Value.Item1, val));
            }
        }

        public static void AddObjectXML(object obj
                                               , XElement root
                                               , AccColumnList columns
                                               , ICollection<FieldInfo> infos)
        {
            if (infos == null)
            {
                throw new ApplicationException(string.Format("Infos to process class fields for class {0} not found", obj.GetType()));
            }

            foreach (var item in infos)
            {
                AccColumn column = columns[item.ColumnID];
                PropertyInfo pi = obj.GetType().GetProperty(item.PropName);
                object val = pi.GetValue(obj);
                // A disabled column still gets an element, only an empty one, so every entry
                // always yields exactly one element.
                if (column.Enabled)
                {
                    string x = format(pi, obj, item.format);
                    root.Add(new XElement(item.XmlPropName, x));
                }
                else
                {
                    root.Add(new XElement(item.XmlPropName, string.Empty));
                }
            }
        }

        /// <summary>
        /// A null value becomes an empty string, and with an empty format string every type keeps
        /// its plain ToString text.
        /// </summary>
        private static string format(PropertyInfo pi, object obj, string format)
        {
            object val = pi.GetValue(obj);
            string x = (val ?? string.Empty).ToString();
            if (pi.PropertyType == typeof(System.String) || pi.PropertyType == typeof(System.String))
            {
                x = Tools.CleanInvalidXmlChars((string)val);
            }
            if (!string.IsNullOrEmpty(format))
            {
                if (pi.PropertyType == typeof(DateTime))
                {
                    x = ((DateTime)val).ToString(format);
                }
                else if (pi.PropertyType == typeof(DateTime?) && val != null)
                {
                    x = ((DateTime?)val).Value.ToString(format);
                }
                else if (pi.PropertyType == typeof(TimeSpan))
                {
                    x = ((TimeSpan)val).ToString(format);
                }
                else if (pi.PropertyType == typeof(TimeSpan?) && val != null)
                {
                    x = ((TimeSpan?)val).Value.ToString(format);
                }
                else if (pi.PropertyType == typeof(decimal))
                {
                    decimal dec = (decimal)val;
                    if (dec == -1) dec = 0.0M;
                    x = dec.ToString(format, Constants.DECIMALFORMATCULTURE);
                }
                else if (pi.PropertyType == typeof(decimal?))
                {
                    // A null decimal? is written as zero; for both decimal types -1 is also
                    // written as zero.
                    decimal dec = (val as decimal?).GetValueOrDefault();
                    if (dec == -1) dec = 0.0M;
                    x = dec.ToString(format, Constants.DECIMALFORMATCULTURE);
                }
                else if (pi.PropertyType == typeof(bool))
                {
                    // The format holds the true and false texts separated by a slash, so "Yes/No"
                    // gives "Yes" for true and "No" for false.
                    string[] texts = format.Split(new string[] { "/" }, StringSplitOptions.None);
                    x = (bool)val ? texts[0] : texts[1];
                }
                else if (pi.PropertyType == typeof(int) && format == "PK")
                {
                    // This check comes before the ID rule, so an int formatted with "PK" shows -1
                    // as "ALL" rather than a prefixed number.
                    x = ((int)val == -1 ? "ALL" : val.ToString());
                }
                else if ((pi.PropertyType == typeof(Int32) || (pi.PropertyType == typeof(Int32?) && val != null))
                         && pi.Name.Replace("_", "").EndsWith("ID", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The format acts as a prefix for ID-named properties: format "C" and a
                    // Customer_Id of 42 give "C42".
                    x = format + val.ToString();
                }
                else if (format == "BT" && !Constants.BILLTYPETRANS.TryGetValue(int.Parse(val.ToString()), out x))
                {
                    x = Constants.BILLTYPETRANS[0];
                }
            }
            return x;
        }

        public static string CleanInvalidXmlChars(string text)
        {
            // From xml spec valid chars: 
            // #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]     
            // any Unicode character, excluding the surrogate blocks, FFFE, and FFFF. 

            string filter = @"[^\u0009\u000A\u000D\u0020-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]";
            if (text != null)
            {
                return Regex.Replace(text, filter, string.Empty);
            }
            return string.Empty;
        }
    }
}
