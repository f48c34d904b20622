using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace GARDENOR.Framework.Extensions
{
    /// <summary>
    /// Generic XML create and output functions for key-value pairs being inserted into an XML document.
    /// </summary>
    public static class XmlExtensions
    {
        /// <summary>
        /// Appends an XML attribute to the given XmlWriter, using InvariantCulture to eliminate localization changes to the format type/value between cultures.
        /// </summary>
        /// <param name="key">Attribute Key/Name</param>
        /// <param name="value">Attribute Value</param>
        /// <param name="xmlWriter">XmlWriter to write attribute to</param>
        public static void AppendKeyValueXmlAttribute(string key, object value, XmlWriter xmlWriter)
        {
            // Null values are written as an empty attribute value, since ToStringInvariantCulture
            // returns an empty string for null.
            xmlWriter.WriteAttributeString(key, value.ToStringInvariantCulture());
        }

        /// <summary>
        /// Creates an XML attribute, using InvariantCulture to eliminate localization changes to the format type/value between cultures.
        /// </summary>
        /// <param name="key">Attribute Key/Name</param>
        /// <param name="value">Attribute Value</param>
        /// <param name="parentXmlDoc">XmlDocument that owns the attribute</param>
        /// <returns>Newly created XmlAttribute</returns>
        public static XmlAttribute CreateKeyValueXmlAttribute(string key, object value, XmlDocument parentXmlDoc)
        {
            var attr = parentXmlDoc.CreateAttribute(key);
            attr.Value = value.ToStringInvariantCulture();
            return attr;
        }

        /// <summary>
        /// Appends an XML element with the given Key and Value pair to the given XmlWriter, using InvariantCulture to eliminate localization changes to the format type/value between cultures.
        /// </summary>
        /// <param name="key">Element Key/Name</param>
        /// <param name="value">Element Value</param>
        /// <param name="xmlWriter">XmlWriter to write the element to</param>
        public static void WriteElementStringInvariantCulture(string key, object value, XmlWriter xmlWriter)
        {
            xmlWriter.WriteElementString(key, value.ToStringInvariantCulture());
        }

        public static XmlElement CreateKeyValueXmlElement(string key, object value, XmlDocument parentXmlDoc)
        {
            // Created with an empty namespace URI, so the element carries no namespace even if the
            // document has a default one.
            var attr = parentXmlDoc.CreateElement(string.Empty, key, string.Empty);
            attr.InnerText = value.ToStringInvariantCulture();
            return attr;
        }

        public static void FormatXmlTextWriterWhitespace(XmlTextWriter xmlTextWriter)
        {
            // Format the XML output with a nice looking hierarchy.
            xmlTextWriter.Formatting = Formatting.Indented;
            // Two spaces per nesting level; only takes effect while Formatting is Indented.
            xmlTextWriter.Indentation = 2;
        }

        /// <summary>
        /// Returns only direct children whose name is listed, keyed by name; names with no match
        /// are absent from the result rather than mapped to null.
        /// </summary>
        public static IDictionary<string, XmlNode> GetChildNodesWithMatchingNames(this XmlNode xmlNode, List<string> nodeNames)
        {
            // These checks run only in Debug builds; in Release a null list fails at the first
            // Contains call instead.
            Debug.Assert(nodeNames != null, "nodeNames should never be null");

            // Distinct() would just hide the duplicates, so assert on them being cleared instead.
            Debug.Assert(nodeNames.GroupBy(s => s).Where(g => g.Count() > 1).Count() == 0, "Duplicate entries found in nodeNames, which is probably the result of a copy/paste bug in the object's CreateFromXMLElement() method.");

            var matchedNodes = new Dictionary<string, XmlNode>();

            // Iterate only the children of this node for improved performance.
            foreach(XmlNode node in xmlNode.ChildNodes)
            {
                if (nodeNames.Contains(node.Name))
                {
                    // In Release builds a repeated child name is not reported, and the last
                    // occurrence wins.
                    Debug.Assert(!matchedNodes.ContainsKey(node.Name), "Child Node should never appear twice: " + node.Name);
                    matchedNodes[node.Name] = node;
                }
            }
            return matchedNodes;
        }
    }
}
