/*
 * Models the limits attached to a license as a class hierarchy under LicenseSpotLimit, with one
 * subclass per limit kind, each reporting a fixed LimitType. LicenseSpotLimitExtensions is the
 * factory: for each limit node it gathers the known attributes into a dictionary, maps the "type"
 * attribute to a LicenseSpotLimitType, and dispatches to that subclass's ParseFromXMLAttributes or
 * constructor. Subclasses with extra settings read them from the dictionary and use defaults for
 * absent attributes. A node that cannot be parsed becomes a null item in the result rather than an
 * exception.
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
    public abstract class LicenseSpotLimit
    {
        #region Public Properties

        /// <summary>
        /// Each subclass returns a constant, so callers can switch on this after parsing.
        /// </summary>
        public abstract LicenseSpotLimitType LimitType { get; }

        #endregion
    }

    /// <summary>
    /// Extended Attributes posssible
    /// gracePeriod="14" 
    /// useHardwareLock="true" 
    /// </summary>
    public class LicenseSpotLimitActivation : LicenseSpotLimit
    {
        #region standard limit info

        //inherited classes
        public override LicenseSpotLimitType LimitType
        {
            get { return LicenseSpotLimitType.Activation; }
        }

        #endregion

        #region Extended Properties

        /// <summary>
        /// Read with int.Parse from the gracePeriod attribute; 0 when the attribute is absent.
        /// </summary>
        public int GracePeriod { get; private set; }
        public bool UseHardwareLock { get; private set; }

        #endregion

        /// <summary>
        /// Absent attributes give 0 and false. A present but malformed value makes int.Parse or
        /// bool.Parse throw, and the calling ParseFromXMLNode catches that and yields a null limit.
        /// bool.Parse accepts "true" and "false" in any letter case.
        /// </summary>
        internal static LicenseSpotLimit ParseFromXMLAttributes(IDictionary<string, XmlAttribute> limitAttributes)
        {
            //create the license and assign away
            var limit = new LicenseSpotLimitActivation()
            {
                GracePeriod = limitAttributes.ContainsKey("gracePeriod") ? int.Parse(limitAttributes["gracePeriod"].Value) : 0,
                UseHardwareLock = limitAttributes.ContainsKey("useHardwareLock") ? bool.Parse(limitAttributes["useHardwareLock"].Value) : false,
            };

            return limit;
        }
    }

    /// <summary>
    /// This is a Placeholders For something that doesn't have any extended features
    /// </summary>
    public class LicenseSpotLimitBeta : LicenseSpotLimit
    {
        #region Standard Limit Info

        //inherited classes
        public override LicenseSpotLimitType LimitType
        {
            // Carries no settings; the factory builds it without reading any attribute.
            get { return LicenseSpotLimitType.Beta; }
        }

        #endregion
    }

    /// <summary>
    /// Factory that turns limit nodes into LicenseSpotLimit subclasses.
    /// </summary>
    public static class LicenseSpotLimitExtensions
    {
        #region Factory Methods

        /// <summary>
        /// Has no try block of its own; each node is guarded inside ParseFromXMLNode, so one bad
        /// limit leaves a null in the list while the rest still parse. An empty node list gives an
        /// empty list.
        /// </summary>
        public static IEnumerable<LicenseSpotLimit> ParseCollectionFromXMLNodes(XmlNodeList licenseSpotLimitNodes)
        {
            var limitList = new List<LicenseSpotLimit>();

            //iterate over list of limit xml nodes
            foreach (XmlNode child in licenseSpotLimitNodes)
            {
                limitList.Add(ParseFromXMLNode(child));
            }

            Logger.Info("Parsed " + limitList.Count + " Limits");

            return limitList;
        }

        /// <summary>
        /// Reads only the node's attributes, never its child elements.
        /// </summary>
        private static LicenseSpotLimit ParseFromXMLNode(XmlNode licenseSpotLimitNode)
        {
            try
            {
                //build a list of all attributes of on this node
                var limitAttributeNames = new List<string> {
                    "type",
                    "duration",
                    "endDate",
                    "durationUnit",
                    "trackingType",

                    //extended in LicenseLimitActivation
                    "gracePeriod",
                    "useHardwareLock",

                    //extended in LicenseLimitSubscription
                    "startDate",
                    "isActive"
                };

                //create dictionary to hold localized nodes
                var limitAttributes = GetAttributesWithMatchingNames(licenseSpotLimitNode, limitAttributeNames);

                // The "type" attribute is required: limitAttributes is a Dictionary, so reading a
                // missing key throws KeyNotFoundException, and the catch turns that into null.
                Logger.Info("Parsed the Limit XML successfully");

                //assume nullable value
                LicenseSpotLimitType? limitType = null;

                //Have to string equality these in Pascal non-lower case because the 'type' labels do not follow consistent case scheme.
                if (limitAttributes["type"].Value.Equals("Activation", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The comparison ignores case, so "activation" and "ACTIVATION" both match.
                    limitType = LicenseSpotLimitType.Activation;
                }
                else if (limitAttributes["type"].Value.Equals("Beta", StringComparison.InvariantCultureIgnoreCase))
                {
                    limitType = LicenseSpotLimitType.Beta;
                }
                else if (limitAttributes["type"].Value.Equals("Subscription", StringComparison.InvariantCultureIgnoreCase))
                {
                    limitType = LicenseSpotLimitType.Subscription;
                }
                else if (limitAttributes["type"].Value.Equals("Time", StringComparison.InvariantCultureIgnoreCase))
                {
                    limitType = LicenseSpotLimitType.Time;
                }
                else if (limitAttributes["type"].Value.Equals("TrialEx", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The value "TrialEx" maps to Trial; a plain "Trial" matches none of these
                    // branches and reaches the NotImplementedException below.
                    limitType = LicenseSpotLimitType.Trial;
                }

                //see if we found a matching  limitType from the list above
                if (limitType.HasValue)
                {
                    //essentially a big switch statement that then parses out the Attributes that are useful for each type, then creates LicenseLimitX object
                    switch (limitType.Value)
                    {
                        // Only Activation, Subscription and Time read extra attributes; Beta and
                        // Trial are built with none.
                        case LicenseSpotLimitType.Activation: return LicenseSpotLimitActivation.ParseFromXMLAttributes(limitAttributes);
                        case LicenseSpotLimitType.Beta: return new LicenseSpotLimitBeta();
                        case LicenseSpotLimitType.Subscription: return LicenseSpotLimitSubscription.ParseFromXMLAttributes(limitAttributes);
                        case LicenseSpotLimitType.Time: return LicenseSpotLimitTime.ParseFromXMLAttributes(limitAttributes);
                        case LicenseSpotLimitType.Trial: return new LicenseSpotLimitTrial();

                        // limitType can only hold one of the five values assigned above, and each
                        // has a case, so this throws only if one of those cases is removed.
                        default: throw new NotImplementedException("Parsing the limit type " + limitType.Value + " has not been implemented yet.");
                    }
                }
                else
                    throw new NotImplementedException("Parsing the limit type " + limitAttributes["type"].Value + " has not been implemented yet.");

            }
            catch (Exception e)
            {
                Logger.Error("An unexpected exception occurred while parsing the latest version XML.", e);
                // Null stands for any limit that failed, whatever the cause.
                return null;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Keeps only the attributes whose names are in the list. List.Contains compares names
        /// exactly, so "GracePeriod" would not match "gracePeriod"; names outside the list are
        /// dropped.
        /// </summary>
        private static IDictionary<string, XmlAttribute> GetAttributesWithMatchingNames(XmlNode xmlNode, List<string> attributes)
        {
            var attributeMatchesDictionary = new Dictionary<string, XmlAttribute>(); //hash table to make searching easier later on
            foreach (XmlAttribute xmlNodeAttribute in xmlNode.Attributes)
            {
                if (attributes.Contains(xmlNodeAttribute.Name))
                {
                    attributeMatchesDictionary[xmlNodeAttribute.Name]=xmlNodeAttribute;
                }
            }
            return attributeMatchesDictionary;
        }

        #endregion

        /// <summary>
        /// The logger is named after the declaring type, found by reflection in the static
        /// initializer.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// Extended Attributes
    /// startDate="2012-10-08T08:15:54Z" 
    /// endDate="2012-10-12T08:15:54.0527566Z"
    /// isActive="true" 
    /// </summary>

    public class LicenseSpotLimitSubscription : LicenseSpotLimit
    {
        #region standard limit info

        //inherited classes
        public override LicenseSpotLimitType LimitType
        {
            get { return LicenseSpotLimitType.Subscription; }
        }

        #endregion

        #region Extended Properties

        /// <summary>
        /// Read from the isActive attribute; false when the attribute is absent.
        /// </summary>
        public bool IsActive { get; private set; }

        #endregion

        /// <summary>
        /// Of the attributes gathered, only isActive is read here; startDate and endDate are not
        /// stored on this object.
        /// </summary>
        internal static LicenseSpotLimit ParseFromXMLAttributes(IDictionary<string, XmlAttribute> limitAttributes)
        {
            return new LicenseSpotLimitSubscription
            {
                IsActive = limitAttributes.ContainsKey("isActive") ? bool.Parse(limitAttributes["isActive"].Value) : false
            };
        }
    }

    /// <summary>
    ///  duration="480"
    /// </summary>
    public class LicenseSpotLimitTime : LicenseSpotLimit
    {
        #region standard limit info

        //inherited classes
        public override LicenseSpotLimitType LimitType
        {
            get { return LicenseSpotLimitType.Time; }
        }

        #endregion

        #region Extended Properties

        /// <summary>
        /// Built from a count of whole minutes.
        /// </summary>
        public TimeSpan Duration { get; private set; }

        #endregion

        /// <summary>
        /// The duration attribute is whole minutes: duration="480" gives TimeSpan.FromMinutes(480),
        /// which is 8 hours. An absent attribute gives zero. A non-integer value makes int.Parse
        /// throw, and the caller turns that into a null limit.
        /// </summary>
        internal static LicenseSpotLimit ParseFromXMLAttributes(IDictionary<string, XmlAttribute> limitAttributes)
        {
            //create the license
            var limit = new LicenseSpotLimitTime()
            {
                Duration = limitAttributes.ContainsKey("duration") ? TimeSpan.FromMinutes(int.Parse(limitAttributes["duration"].Value)) : TimeSpan.FromMinutes(0)
            };

            return limit;
        }
    }

    /// <summary>
    /// This is a Placeholders For something that doesn't have any extended features
    /// </summary>
    public class LicenseSpotLimitTrial : LicenseSpotLimit
    {
        #region standard limit info

        //inherited classes
        public override LicenseSpotLimitType LimitType
        {
            // Produced for limits whose type attribute is "TrialEx".
            get { return LicenseSpotLimitType.Trial; }
        }

        #endregion
    }
}
