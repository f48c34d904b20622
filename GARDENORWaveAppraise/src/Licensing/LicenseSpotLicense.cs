/*
 * Turns XML responses from the licensing service into read-only LicenseSpotLicense objects. Both
 * public entry points load the text into an XmlDocument and require the root element to be named
 * "rsp". They then pass the license element, and for a single license an optional content element,
 * to the private ParseFromXMLNode. That method copies named child elements into properties and
 * fills Limits through LicenseSpotLimitExtensions. Failures are logged and reported as null rather
 * than thrown, so callers must check for null at both the license and the collection level.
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
    /// Contains all of the data about an existing License from LicenseSpot
    /// Ex: http://api.licensespot.com/api/v4/licenses/00000000-0000-0000-0000-000000000000
    /// </summary>
    public class LicenseSpotLicense
    {
        #region Public Properties

        /// <summary>
        /// Set only by ParseFromXMLNode; it is an empty string when the matching element is absent,
        /// and the same holds for the other IDs and LicenseStatus.
        /// </summary>
        public string LicenseId { get; private set; }
        public string CustomerId { get; private set; }
        public string ProductId { get; private set; }
        public string ProductVersionId { get; private set; }
        public string LicenseTemplateId { get; private set; }

        public string SerialNumber { get; private set; }
        public string LicenseStatus { get; private set; }
        /// <summary>
        /// Comes from DateTime.Parse on the element text, so it follows the current culture's
        /// parsing rules.
        /// </summary>
        public DateTime CreatedDate { get; private set; }

        /// <summary>
        /// Never null on a license returned by the parser: it holds the parsed limits when a
        /// content document with a Limits element is given, and an empty list otherwise.
        /// </summary>
        public IEnumerable<LicenseSpotLimit> Limits { get; private set; }


        #endregion

        #region Factory Methods

        /// <summary>
        /// Parses the License XML some what manually
        /// This is ugly, but LicenseSpotLicenses have a lot of fields that i cant easily use attributes to dodge
        /// </summary>
        /// <param name="licenseXMLString"></param>
        /// <returns></returns>
        public static LicenseSpotLicense ParseFromXMLResponse(string licenseXMLString, string licenseContentXMLString)
        {
            // Malformed XML in either string makes LoadXml throw; the catch logs it and the method
            // returns null.
            try
            {
                var xDoc = new XmlDocument();
                xDoc.LoadXml(licenseXMLString);

                var rootNode = xDoc.DocumentElement;

                //if we have a License Description
                if (!string.IsNullOrWhiteSpace(licenseContentXMLString))
                {
                    // The content document is loaded only when text was supplied; whitespace-only
                    // text counts as no content, so Limits ends up empty.
                    var contentXDoc = new XmlDocument();
                    contentXDoc.LoadXml(licenseContentXMLString);

                    var contentRootNode = contentXDoc.DocumentElement;

                    // Both documents must have an "rsp" root; if either does not, nothing is
                    // parsed and the method falls through to return null. The first child of each
                    // root is taken as the license and content element.
                    if (rootNode.Name == "rsp" && contentRootNode.Name == "rsp")
                    {
                        return ParseFromXMLNode(rootNode.FirstChild, contentRootNode.FirstChild);
                    }
                    else
                    {
                        Logger.Error("The XML did not contain a root node rsp");
                    }
                }
                else //no license description
                {
                    if (rootNode.Name == "rsp")
                    {
                        // Same path without content, so the license gets an empty Limits list.
                        return ParseFromXMLNode(rootNode.FirstChild, null);
                    }
                    else
                    {
                        Logger.Error("The XML did not contain a root node rsp");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while parsing the latest version XML.", e);
            }

            // Reached after any logged error, whether a wrong root name or an exception.
            return null;
        }

        /// <summary>
        /// Each child of the "rsp" root is a wrapper whose first child is the license element, so a
        /// root with three children yields three entries. No content is passed, so every Limits
        /// list is empty.
        /// </summary>
        public static IEnumerable<LicenseSpotLicense> ParseCollectionFromXMLResponse(string licensesXML)
        {
            try
            {
                var xDoc = new XmlDocument();
                xDoc.LoadXml(licensesXML);

                //get the root node we need
                var rootNode = xDoc.DocumentElement;

                var licenseList = new List<LicenseSpotLicense>();
                if (rootNode.Name == "rsp")
                {
                    foreach (XmlNode childNode in rootNode)
                    {
                        // ParseFromXMLNode returns null on failure, so a bad entry adds a null
                        // instead of stopping the loop, and the logged count includes such nulls.
                        licenseList.Add(ParseFromXMLNode(childNode.FirstChild, null));
                    }

                    Logger.Info("Parsed " + licenseList.Count + " Licenses");

                    return licenseList;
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
        /// Collects the eight named child elements into a lookup. SerialNumber and CreatedDate are
        /// read without a ContainsKey check, so they are required; the others fall back to an empty
        /// string. Any exception, including one from DateTime.Parse, is logged and the method
        /// returns null.
        /// </summary>
        private static LicenseSpotLicense ParseFromXMLNode(XmlNode licenseXMLNode, XmlNode licenseContentXmlNode)
        {
            try
            {
                //build a list of all the node names we want to pull out
                var licenseChildNodeNames = new List<string> {
                            "LicenseId",
                            "CustomerId",
                            "ProductId",
                            "ProductVersionId",
                            "LicenseTemplateId",

                            "SerialNumber",
                            "LicenseStatus",
                            "CreatedDate"
                        };

                //create dictionary to hold localized nodes
                var localizedLicenseChildNodes = licenseXMLNode.GetChildNodesWithMatchingNames(licenseChildNodeNames);

                // Logged once the lookup is built but before any value is read, so it can appear
                // even when the assignments below fail.
                Logger.Info("Parsed the License XML successfully");

                //create the license and assign away
                var license = new LicenseSpotLicense()
                {                    
                    SerialNumber = localizedLicenseChildNodes["SerialNumber"].InnerText,
                    CreatedDate = DateTime.Parse(localizedLicenseChildNodes["CreatedDate"].InnerText),
                    LicenseId = localizedLicenseChildNodes.ContainsKey("LicenseId") ? localizedLicenseChildNodes["LicenseId"].InnerText : string.Empty,
                    CustomerId = localizedLicenseChildNodes.ContainsKey("CustomerId") ? localizedLicenseChildNodes["CustomerId"].InnerText : string.Empty,
                    ProductId = localizedLicenseChildNodes.ContainsKey("ProductId") ? localizedLicenseChildNodes["ProductId"].InnerText : string.Empty,
                    ProductVersionId = localizedLicenseChildNodes.ContainsKey("ProductVersionId") ? localizedLicenseChildNodes["ProductVersionId"].InnerText : string.Empty,
                    LicenseTemplateId = localizedLicenseChildNodes.ContainsKey("LicenseTemplateId") ? localizedLicenseChildNodes["LicenseTemplateId"].InnerText : string.Empty,
                    LicenseStatus = localizedLicenseChildNodes.ContainsKey("LicenseStatus") ? localizedLicenseChildNodes["LicenseStatus"].InnerText : string.Empty
                };

                //Fill in the License Description 
                if(licenseContentXmlNode != null)
                {
                    // Only the Limits element is looked up in the content node; each of its child
                    // nodes is parsed as one limit.
                    var licenseContentChildNodeNames = new List<string> { "Limits" };
                    var localizedLicenseContentChildNodes = licenseContentXmlNode.GetChildNodesWithMatchingNames(licenseContentChildNodeNames);
                    
                    if(localizedLicenseContentChildNodes.ContainsKey("Limits"))
                    {
                        // A limit that fails to parse shows up as a null item in this collection.
                        license.Limits = LicenseSpotLimitExtensions.ParseCollectionFromXMLNodes(localizedLicenseContentChildNodes["Limits"].ChildNodes);
                    }                    
                }

                //make sure there is a default collection of limits
                if (license.Limits == null)
                {
                    // Covers both a missing content node and content without a Limits element.
                    license.Limits = new List<LicenseSpotLimit>();
                }

                return license;
            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while parsing the latest version XML.", e);
                return null;
            }
        }

        #endregion

        /// <summary>
        /// The logger is named after the declaring type, which reflection finds inside the static
        /// initializer.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
