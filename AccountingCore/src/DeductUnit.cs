/*
 * Holds one package's share of a deduction (affected hours, wage and cost, plus whether the
 * package is changed directly) and writes it as XML for the deduction export.
 */
using System.Xml.Linq;
using XTCore.Export;

namespace AccountingCore
{
    public class DeductUnit
    {
        public XTCore.UserPackage Node { get; set; }
        public decimal AffectedHours { get; set; }
        public decimal AffectedWage { get; set; }
        public decimal AffectedCost { get; set; }
        public bool IsDeductLeaf { get; set; }

        /// <summary>
        /// Writes the package export first, then the three amounts through the shared decimal
        /// formatter.
        /// </summary>
        public XElement GetXML(XTCore.XTApplication app)
        {
            XElement result = new XElement("DeductUnit");
            result.Add(XmlExport.ExportXml((XTCore.Package)Node, app));
            result.Add(new XElement("AffectedHours", XmlExport.FloatToXml(AffectedHours)));
            result.Add(new XElement("AffectedCost", XmlExport.FloatToXml(AffectedCost)));
            result.Add(new XElement("AffectedWage", XmlExport.FloatToXml(AffectedWage)));
            return result;
        }
    }
}
