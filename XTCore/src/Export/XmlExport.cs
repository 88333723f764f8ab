/*
 * Builds XML elements for employees, packages and projects, sessions, costs and clients as
 * extension methods on those types, and turns a finished XDocument into bytes. Each ExportXml
 * method writes its child elements in a fixed order and fills a field only when the matching
 * column in app.Access is enabled. A disabled column still produces the element, but empty, so
 * readers find the same element names inside each access block. ID attributes carry a two-letter
 * type prefix such as EM, PK or SE. The small helpers give numbers and dates one fixed text form
 * and strip characters that XML 1.0 cannot hold. The single local value is reset to empty after
 * every element so that a disabled column never repeats the previous field's text.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using XTCore.Costs;
using DalteRen.Enums;

namespace XTCore.Export
{
    static public class XmlExport
    {
        public static string CleanInvalidXmlChars(string text)
        {
            // From xml spec
            // valid: #x9 | #xA | #xD | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]
            // all else invalid for xml 1.0
            string re = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]";
            // A null input gives an empty string, so callers can pass optional text properties
            // straight in without checking them first.
            return (text != null)
                ? System.Text.RegularExpressions.Regex.Replace(text, re, string.Empty)
                : string.Empty;
        }

        static public string FloatToXml(decimal value)
        {
            // The "en" culture fixes the decimal separator to a period whatever the thread culture
            // is. The pattern has no grouping and always shows six decimals: 7.5 gives "7.500000",
            // 1234.5 gives "1234.500000", and 0.1234567 is rounded to "0.123457".
            return value.ToString("0.000000", System.Globalization.CultureInfo.CreateSpecificCulture("en"));
        }

        static public string DateToXml(this System.DateTime value)
        {
            // Four-digit year, then two-digit month and day, with no separators; the time of day
            // is discarded.
            return value.ToString("yyyyMMdd");  // schlanke Variante für Datum
        }

        static public string TimeToXml(System.DateTime value)
        {
            // Hours are on the 24-hour clock and seconds are dropped, so 14:05:59 becomes "1405".
            return value.ToString("HHmm"); // schlanke Variante für Zeit
        }

        // Konvertiert ein XDocument in eine Byte-Array für den Export.
        public static byte[] GetByteArray(XDocument xml)
        {
            // The document must have a declaration that names an encoding, because the writer's
            // encoding is looked up from that name.
            var settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.GetEncoding(xml.Declaration.Encoding) };
            var output = new MemoryStream();
            XmlWriter xmlWriter = XmlWriter.Create(output, settings);
            xml.Save(xmlWriter);
            // Closing the writer flushes its buffered output into the memory stream; reading the
            // stream before this could return an incomplete document.
            xmlWriter.Close();
            output.Flush();
            // ToArray returns a copy of everything written, so closing the stream afterwards does
            // not affect the returned buffer.
            var buffer = output.ToArray();
            output.Close();
            return buffer;
        }

        /// <summary>
        /// Login, Firstname and Surname are always present, empty when their column is disabled.
        /// The remaining fields exist only when staff read access is granted or the exported
        /// employee is the logged-in user. In that case the logged-in user's own values bypass the
        /// column checks for every field except WageIntern.
        /// </summary>
        static public XElement ExportXml(this Employees.Employee emp, XTApplication app)
        {
            var element = new XElement("Employee");
            element.Add(new XAttribute("ID", "EM" + emp.AutoID));
            string value = string.Empty;
            if (app.Access.StaffColumns[1].Enabled)  // Login
                value = CleanInvalidXmlChars(emp.Login);
            element.Add(new XElement("Login", value));
            value = string.Empty;
            if (app.Access.StaffColumns[3].Enabled)  // Firstname
                value = CleanInvalidXmlChars(emp.FirstName);
            element.Add(new XElement("Firstname", value));
            value = string.Empty;
            if (app.Access.StaffColumns[2].Enabled)  // Lastname              
                value = CleanInvalidXmlChars(emp.SurName);
            element.Add(new XElement("Surname", value));
            value = string.Empty;
            // This is false when nobody is logged in; otherwise the match is made on AutoID alone.
            bool userLogged = app.LoginUser != null && app.LoginUser.AutoID == emp.AutoID;
            if (app.Access.StaffColumns.HasReadAccess || userLogged)
            {
                // own user settings are always exported to be able to import complete database from another computer and restore user data
                if (app.Access.StaffColumns[14].Enabled || userLogged)      // WorkingHours 
                    value = FloatToXml(emp.HoursPerDay);
                element.Add(new XElement("WorkingHours", value));
                value = string.Empty;
                if (app.Access.StaffColumns[15].Enabled || userLogged)      // VacationDaysPerYear 
                    value = FloatToXml(emp.VacationDaysPA);
                element.Add(new XElement("VacationDaysPerYear", value));
                value = string.Empty;
                if (app.Access.StaffColumns[16].Enabled || userLogged)      // VacationDaysLeft 
                    value = FloatToXml(emp.VacationDaysLeft);
                element.Add(new XElement("VacationDaysLeft", value));
                value = string.Empty;
                if (app.Access.StaffColumns[18].Enabled || userLogged)      // Overtime 
                    value = FloatToXml(emp.OvertimeAccount);
                element.Add(new XElement("Overtime", value));
                value = string.Empty;
                // OvertimeDate is controlled by the same column 18 as Overtime, so the two are
                // always exported or hidden together.
                if (app.Access.StaffColumns[18].Enabled || userLogged)      // OvertimeDate 
                    value = DateToXml(emp.OvertimeDate.GetValueOrDefault());
                element.Add(new XElement("OvertimeDate", value));
                value = string.Empty;
                if (app.Access.StaffColumns[22].Enabled || userLogged)      // Initial
                    value = CleanInvalidXmlChars(emp.Initial);
                element.Add(new XElement("Initial", value));
                value = string.Empty;
                // WageIntern has no logged-in-user override, so a user sees their own wage only if
                // column 13 is enabled.
                if (app.Access.StaffColumns[13].Enabled)                   // WageIntern
                    value = FloatToXml(emp.WageIntern);
                element.Add(new XElement("WageIntern", value));
                value = string.Empty;
            }
            
            return element;
        }


        /// <summary>
        /// Root nodes are written with Type Project and a PR prefix and have no ParentID element.
        /// Every other node is written as Package with a PK prefix and a ParentID. Name is written
        /// whatever the column settings; all other fields follow their column.
        /// </summary>
        static public XElement ExportXml(this Package node, XTApplication app)
        {
            var element = new XElement("Node");
            string value = string.Empty;

            if (node.IsRoot)
            {
                element.Add(new XAttribute("Type", "Project"));
                element.Add(new XAttribute("ID", "PR" + node.AutoID));
            }
            else
            {
                element.Add(new XAttribute("Type", "Package"));
                element.Add(new XAttribute("ID", "PK" + node.AutoID));
                // A non-root node must have a Parent. The parent's prefix is PR or PK depending on
                // whether that parent is the root, so the reference matches the ID the parent
                // itself was exported with.
                if (node.Parent.IsRoot)
                    element.Add(new XElement("ParentID", "PR" + node.Parent.AutoID));
                else 
                    element.Add(new XElement("ParentID", "PK" + node.Parent.AutoID));
            }

            element.Add(new XElement("Name", CleanInvalidXmlChars(node.Caption)));
            if (app.Access.PackageColumns[6].Enabled)  // Description
                value = CleanInvalidXmlChars(node.Description);
            element.Add(new XElement("Description", value));
            value = string.Empty;
            if (app.Access.PackageColumns[2].Enabled)  // Startdate
                value = DateToXml(node.StartDate.GetValueOrDefault());
            element.Add(new XElement("Startdate", value));
            value = string.Empty;
            if (app.Access.PackageColumns[3].Enabled)  // StopDate
                value = DateToXml(node.TargetDate.GetValueOrDefault());
            element.Add(new XElement("Targetdate", value));
            value = string.Empty;
            if (app.Access.PackageColumns[8].Enabled)  // Debit hours
                value = FloatToXml(node.DebitHours);
            element.Add(new XElement("Debithours", value));
            value = string.Empty;
            if (app.Access.PackageColumns[53].Enabled)  // Debit cost
                value = FloatToXml(node.DebitCost);
            element.Add(new XElement("Debitcost", value));
            value = string.Empty;
            if (app.Access.PackageColumns[9].Enabled)  // Credit hours
                value = FloatToXml(node.CreditHours);
            element.Add(new XElement("Credithours", value));
            value = string.Empty;
            if (app.Access.PackageColumns[51].Enabled)  // Net cost
                value = FloatToXml(node.NetCost);
            element.Add(new XElement("Netcost", value));
            value = string.Empty;
            if (app.Access.PackageColumns[52].Enabled)  // Gross cost
                value = FloatToXml(node.GrossCost);
            element.Add(new XElement("Grosscost", value));
            value = string.Empty;
            // The conditional is evaluated before ??, so -1 and null both become 0: -1 gives
            // "0.000000", null gives "0.000000", and 12.5 gives "12.500000". The same mapping is
            // used for offered cost and for calculated hours and cost.
            if (app.Access.PackageColumns[16].Enabled)  // Offered hours
                value = FloatToXml(node.OfferedHours == -1 ? 0 : node.OfferedHours ?? 0);
            element.Add(new XElement("Offeredhours", value));
            value = string.Empty;
            if (app.Access.PackageColumns[55].Enabled)  // Offered cost
                value = FloatToXml(node.OfferedCost == -1 ? 0 : node.OfferedCost ?? 0);
            element.Add(new XElement("Offeredcost", value));
            value = string.Empty;
            if (app.Access.PackageColumns[17].Enabled)  // Calculated hours
                value = FloatToXml(node.CalculatedHours == -1 ? 0 : node.CalculatedHours ?? 0);
            element.Add(new XElement("Calculatedhours", value));
            value = string.Empty;
            if (app.Access.PackageColumns[54].Enabled)  // Calculated cost
                value = FloatToXml(node.CalculatedCost == -1 ? 0 : node.CalculatedCost ?? 0);
            element.Add(new XElement("Calculatedcost", value));
            value = string.Empty;
            if (app.Access.PackageColumns[19].Enabled)  // Prepared hours
                value = FloatToXml(node.PreparedHours);
            element.Add(new XElement("Preparedhours", value));
            value = string.Empty;
            if (app.Access.PackageColumns[59].Enabled)  // Prepared cost
                value = FloatToXml(node.PreparedCost);
            element.Add(new XElement("Preparedcost", value));
            value = string.Empty;
            if (app.Access.PackageColumns[20].Enabled)  // Billed hours
                value = FloatToXml(node.BilledHours);
            element.Add(new XElement("Billedhours", value));
            value = string.Empty;
            if (app.Access.PackageColumns[60].Enabled)  // Billed cost
                value = FloatToXml(node.BilledCost);
            element.Add(new XElement("Billedcost", value));
            value = string.Empty;
            if (app.Access.PackageColumns[12].Enabled)  // Project number
                value = CleanInvalidXmlChars(node.ProjectNo);
            element.Add(new XElement("Projectnumber", value));
            value = string.Empty;
            if (app.Access.PackageColumns[18].Enabled)  // Bill type
            {
                // Only the four listed BillType values produce text; any other value leaves the
                // element empty, as a disabled column would.
                switch (node.Billtype)
                {
                    case BillType.Offered:
                        value = "Offered";
                        break;
                    case BillType.Credit:
                        value = "Credit";
                        break;
                    case BillType.Mixed:
                        value = "Mixed";
                        break;
                    case BillType.None:
                        value = "None";
                        break;
                }
            }
            element.Add(new XElement("Billtype", value));
            value = string.Empty;
            if (app.Access.PackageColumns[56].Enabled)  // Cost bill type
            {
                switch (node.CostBilltype)
                {
                    case BillType.Offered:
                        value = "Offered";
                        break;
                    case BillType.Credit:
                        value = "Credit";
                        break;
                    case BillType.Mixed:
                        value = "Mixed";
                        break;
                    case BillType.None:
                        value = "None";
                        break;
                }
            }
            element.Add(new XElement("CostBilltype", value));
            value = string.Empty;
            // The client reference is the bare AutoID without the CL prefix used on Client
            // elements. It stays empty when the node has no customer, even if the column is
            // enabled.
            if (app.Access.PackageColumns[1].Enabled && node.Customer != null)  // ClientID
                value = node.Customer.AutoID.ToString();
            element.Add(new XElement("ClientID", value));
            value = string.Empty;

            // The Employees element is added before it is filled, so it is always present. Its
            // Count attribute is either the real member count or 0 when the column is disabled.
            XElement emps = new XElement("Employees");
            element.Add(emps);
            if (app.Access.PackageColumns[13].Enabled)  // Employees
            {
                emps.Add(new XAttribute("Count", node.Employees.Count));
                foreach (Employees.Employee emp in node.Employees)
                    emps.Add(new XElement("EmployeeID", emp.AutoID));     // AutoId darf nur für Employee-Verzeichnis verwendet werden, da kein eindeutiges Element
            }
            else
                emps.Add(new XAttribute("Count", 0));
            emps = new XElement("Contacts");    // not used, 0 for compatibility only
            emps.Add(new XAttribute("Count", 0));
            element.Add(emps);

            return element;
        }

        /// <summary>
        /// ID, NodeID and Date are written whatever the column settings. Date is taken from
        /// StartTime, so it appears even when the StartTime column is hidden. EndTime is reduced to
        /// hours and minutes, so a session that ends on a later day carries no separate end date.
        /// </summary>
        static public XElement ExportXml(this Session session, XTApplication app)
        {
            var element = new XElement("Session");
            string value = string.Empty;

            element.Add(new XAttribute("ID", "SE" + session.AutoID));
            // Sessions always refer to a package node, so the PK prefix is used and never PR.
            element.Add(new XElement("NodeID", "PK" + session.PackageID));
            element.Add(new XElement("Date", DateToXml(session.StartTime.Date)));
            if (app.Access.SessionColumns[2].Enabled)                                        // StartTime
                value = TimeToXml(session.StartTime);
            element.Add(new XElement("StartTime", value));
            value = string.Empty;
            if (app.Access.SessionColumns[3].Enabled)                                        // DateEnd
                value = TimeToXml(session.EndTime);
            element.Add(new XElement("EndTime", value));
            value = string.Empty;
            if (app.Access.SessionColumns[4].Enabled)                                        // Hours
                value = FloatToXml(session.Hours);
            element.Add(new XElement("Hours", value));
            value = string.Empty;
            if (app.Access.SessionColumns[5].Enabled)                                        // Pause
                value = FloatToXml(session.Pause);
            element.Add(new XElement("Pause", value));
            value = string.Empty;
            if (app.Access.SessionColumns[6].Enabled)                                        // EmployeeID
                value = "EM" + session.EmployeeID;
            element.Add(new XElement("EmployeeID", value));
            value = string.Empty;
            if (app.Access.SessionColumns[7].Enabled)                                        // Description
                value = CleanInvalidXmlChars(session.Description);
            element.Add(new XElement("Description", value));
            value = string.Empty;
            // A missing wage is written as "0.000000", not as an empty element. The same applies
            // to WageExtern.
            if (app.Access.SessionColumns[13].Enabled)                                           // WageIntern              
                value = FloatToXml(session.WageIntern.GetValueOrDefault());
            element.Add(new XElement("WageIntern", value));
            value = string.Empty;
            if (app.Access.SessionColumns[14].Enabled)                                           // WageExtern              
                value = FloatToXml(session.WageExtern.GetValueOrDefault());
            element.Add(new XElement("WageExtern", value));
            value = string.Empty;
            if (app.Access.SessionColumns[8].Enabled)                                        // Memo
                value = CleanInvalidXmlChars(session.Memo);
            element.Add(new XElement("Memo", value));
            value = string.Empty;

            // Path appears only when the session has a non-blank package path. A reader must treat
            // it as optional, unlike the other children, which are always present.
            if (!string.IsNullOrWhiteSpace(session.PackagePath))
            {
                value = CleanInvalidXmlChars(session.PackagePath);
                element.Add(new XElement("Path", value));    // Node full path
                value = string.Empty;
            }

            return element;
        }

        /// <summary>
        /// Without cost access only the ID attribute and NodeID are written. The remaining fields
        /// and the optional Path are added only inside the access block, each still gated by its
        /// own column.
        /// </summary>
        static public XElement ExportXml(this Cost cost, XTApplication app)
        {
            var element = new XElement("Cost");
            string value = string.Empty;

            element.Add(new XAttribute("ID", "CS" + cost.AutoID));
            element.Add(new XElement("NodeID", "PK" + cost.PackageID));
            if (app.Access.HasCostAccess)
            {
                if (app.Access.CostColumns[3].Enabled)                                        // Date
                    value = DateToXml(cost.Date);
                element.Add(new XElement("Date", value));
                value = string.Empty;
                // Categories get their own CA prefix, and both the creating and the responsible
                // employee use EM, matching the Employee element IDs.
                if (app.Access.CostColumns[4].Enabled)                                        // CategoryID
                    value = "CA" + cost.CategoryID;
                element.Add(new XElement("CategoryID", value));
                value = string.Empty;
                if (app.Access.CostColumns[1].Enabled)                                        // EmployeeID
                    value = "EM" + cost.EmployeeID;
                element.Add(new XElement("EmployeeID", value));
                value = string.Empty;
                if (app.Access.CostColumns[2].Enabled)                                        // ResponsibleID
                    value = "EM" + cost.ResponsibleID;
                element.Add(new XElement("ResponsibleID", value));
                value = string.Empty;
                if (app.Access.CostColumns[5].Enabled)                                        // NetCost
                    value = FloatToXml((decimal)cost.NetCost);
                element.Add(new XElement("NetCost", value));
                value = string.Empty;
                if (app.Access.CostColumns[6].Enabled)                                        // GrossCost
                    value = FloatToXml((decimal)cost.GrossCost);
                element.Add(new XElement("GrossCost", value));
                value = string.Empty;
                if (app.Access.CostColumns[7].Enabled)                                        // Description
                    value = CleanInvalidXmlChars(cost.Description);
                element.Add(new XElement("Description", value));
                value = string.Empty;
                if (app.Access.CostColumns[8].Enabled)                                        // Memo
                    value = CleanInvalidXmlChars(cost.Memo);
                element.Add(new XElement("Memo", value));
                value = string.Empty;

                if (!string.IsNullOrWhiteSpace(cost.PackagePath))
                {
                    value = CleanInvalidXmlChars(cost.PackagePath);
                    element.Add(new XElement("Path", value));    // Node full path
                    value = string.Empty;
                }
            }

            return element;
        }

        /// <summary>
        /// No column or access checks apply here; each client is written with only its CL-prefixed
        /// ID and its cleaned Title as Name.
        /// </summary>
        static public XElement ExportXml(this Customer customer, XTApplication app)
        {
            var node = new XElement("Client");
            node.Add(new XAttribute("ID", "CL" + customer.AutoID));
            node.Add(new XElement("Name", CleanInvalidXmlChars(customer.Title)));

            return node;
        }
    }
}
