/*
 * Extension that finds or creates a named child of an XElement and sets its text; a null value
 * leaves that child's text unchanged.
 */
using System.Xml.Linq;

namespace XTCore
{
    public static class XmlHelper
    {
        public static void SetXmlSubElement(this XElement node, string subNodeName, string subNodeValue)
        {
            var subNode = node.Element(subNodeName);
            if (subNode == null)
            {
                subNode = new XElement(subNodeName);
                node.Add(subNode);
            }
            if(subNodeValue != null)
                subNode.Value = subNodeValue;
        }
    }
}
