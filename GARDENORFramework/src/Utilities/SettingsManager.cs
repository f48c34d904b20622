using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace GARDENOR.Framework.Utilities
{
    /// <summary>
    /// Keeps the SettingsCollection properties of the derived class in one XML file, an element per
    /// property named after it.
    /// </summary>
    public abstract class SettingsManager
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();
        private readonly string settingsFullPathName;

        /// <summary>
        /// Loads the settings from the file. When the file is missing or unreadable every section
        /// gets its defaults (SetDefaults); a section that is absent or unreadable gets a new,
        /// default instance.
        /// </summary>
        protected SettingsManager(string settingsFullPathName)
        {
            this.settingsFullPathName = settingsFullPathName;

            XElement root = null;
            try
            {
                if (File.Exists(settingsFullPathName))
                {
                    root = XDocument.Load(settingsFullPathName).Root;
                }
                else
                {
                    Logger.Warn("Settings file not found, the defaults are used: " + settingsFullPathName);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("The settings file could not be read, the defaults are used: " + settingsFullPathName, ex);
            }

            if (root == null)
            {
                SetDefaults();
            }

            foreach (var property in SettingsCollectionProperties())
            {
                var element = root?.Element(property.Name);
                if (element != null)
                {
                    try
                    {
                        using (var reader = element.CreateReader())
                        {
                            property.SetValue(this, GetSerializer(property).Deserialize(reader));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("The settings section " + property.Name + " could not be read, its defaults are used.", ex);
                    }
                }
                if (property.GetValue(this) == null)
                {
                    property.SetValue(this, Activator.CreateInstance(property.PropertyType));
                }
            }
        }

        /// <summary>
        /// Sets every section to its defaults.
        /// </summary>
        public abstract void SetDefaults();

        /// <summary>
        /// Writes every section to the settings file, creating its folder when needed.
        /// </summary>
        public void Save()
        {
            var root = new XElement(GetType().Name);
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            foreach (var property in SettingsCollectionProperties())
            {
                var value = property.GetValue(this);
                if (value != null)
                {
                    var section = new XDocument();
                    using (var writer = section.CreateWriter())
                    {
                        GetSerializer(property).Serialize(writer, value, namespaces);
                    }
                    root.Add(section.Root);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(settingsFullPathName)));
            new XDocument(root).Save(settingsFullPathName);
        }

        private IEnumerable<PropertyInfo> SettingsCollectionProperties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && typeof(SettingsCollection).IsAssignableFrom(p.PropertyType));
        }

        /// <summary>
        /// One serializer per section name and type, kept for the life of the program, since each
        /// new one with its own root name builds a new assembly.
        /// </summary>
        private static XmlSerializer GetSerializer(PropertyInfo property)
        {
            var key = property.Name + "|" + property.PropertyType.AssemblyQualifiedName;
            lock (serializers)
            {
                if (!serializers.TryGetValue(key, out var serializer))
                {
                    serializer = new XmlSerializer(property.PropertyType, new XmlRootAttribute(property.Name));
                    serializers[key] = serializer;
                }
                return serializer;
            }
        }
    }
}
