/*
 * Builds LicenseSpotLicenseTemplate objects from XML responses whose root element must be "rsp".
 * The single and collection entry points differ only in how deep the template elements sit. Both
 * send each template element to ParseFromXMLNode, which reads four named children. Errors are
 * logged and surface as null, either for the whole call or as null items in the returned list.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GARDENOR.Framework.Extensions;

namespace GARDENOR.WaveAppraise.Licensing
{
    /// <summary>
    /// Contains all of the data about an existing License Template from LicenseSpot
    /// Ex: http://api.licensespot.com/api/v4/license_templates/00000000-0000-0000-0000-000000000000
    /// </summary>
    public class LicenseSpotLicenseTemplate
    {
        #region Public Properties

        /// <summary>
        /// These setters are public, and there is no empty-string fallback: all four elements must
        /// be present for a template to be built.
        /// </summary>
        public string LicenseTemplateID { get; set; }
        public string Name { get; set; }
        public string Product { get; set; }
        public string ProductVersion { get; set; }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Templates sit two levels down: the root's first child is a container, and each of its
        /// child nodes is one template.
        /// </summary>
        public static IEnumerable<LicenseSpotLicenseTemplate> ParseCollectionFromXMLResponse(string licenseTemplatesXML)
        {
            try
            {
                var xDoc = new XmlDocument();
                xDoc.LoadXml(licenseTemplatesXML);

                var rootNode = xDoc.DocumentElement;

                var licenseTemplateList = new List<LicenseSpotLicenseTemplate>();
                if (rootNode.Name == "rsp")
                {
                    // Only the root's first child is read; any further children of "rsp" are
                    // ignored.
                    var groupsParent = rootNode.FirstChild;
                    foreach (XmlNode childNode in groupsParent.ChildNodes)
                    {
                        // A template that fails to parse is added as null, and the logged count
                        // includes it.
                        licenseTemplateList.Add(ParseFromXMLNode(childNode));
                    }

                    Logger.Info("Parsed " + licenseTemplateList.Count + " License Templates");

                    return licenseTemplateList;
                }
                else
                {
                    Logger.Error("The XML did not contain a root node rsp");
                }
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while parsing the latest version XML.", e);
            }

            return null;
        }

        /// <summary>
        /// Here the template is the root's first child itself, one level shallower than in the
        /// collection response.
        /// </summary>
        public static LicenseSpotLicenseTemplate ParseFromXMLResponse(string licenseTemplateXML)
        {
            try
            {
                var xDoc = new XmlDocument();
                xDoc.LoadXml(licenseTemplateXML);

                //get the root node we need
                var rootNode = xDoc.DocumentElement;

                if (rootNode.Name == "rsp")
                {
                    return ParseFromXMLNode(rootNode.FirstChild);
                }
                else
                {
                    Logger.Error("The XML did not contain a root node rsp");
                }
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while parsing the latest version XML.", e);
            }

            return null;
        }

        /// <summary>
        /// Public, so a caller that already holds a template node can parse it without loading a
        /// document.
        /// </summary>
        public static LicenseSpotLicenseTemplate ParseFromXMLNode(XmlNode licenseTemplateXMLNode)
        {
            try
            {
                //build a list of all the node names we want to pull out
                var licenseTemplateChildNodeNames = new List<string> {
                            "LicenseTemplateId",
                            "Name",
                            "Product",
                            "ProductVersion"
                        };

                //create a dictionary from the matching node names
                var groupChildNodes = licenseTemplateXMLNode.GetChildNodesWithMatchingNames(licenseTemplateChildNodeNames);

                Logger.Info("Parsed the LicenseTemplate XML successfully");

                // Product and ProductVersion take the text of their element's first child, so they
                // expect a nested node. If either element has no child, FirstChild is null, and
                // the exception is caught below so the method returns null.
                return new LicenseSpotLicenseTemplate()
                {
                    LicenseTemplateID = groupChildNodes["LicenseTemplateId"].InnerText,
                    Name = groupChildNodes["Name"].InnerText,
                    Product = groupChildNodes["Product"].FirstChild.InnerText,
                    ProductVersion = groupChildNodes["ProductVersion"].FirstChild.InnerText,
                };
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while parsing the latest version XML.", e);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// The logger is named after the declaring type, found by reflection in the static
        /// initializer.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
