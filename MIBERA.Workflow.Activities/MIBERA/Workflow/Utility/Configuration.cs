/*
 * Reads and writes the connection string section of an XML configuration file.
 * ConfigurationUtility.OpenConfiguration builds a Configuration from the file's
 * connectionStrings/add elements. Callers can change the ConnectionStrings list, and Save then
 * writes a new document holding only that section back to the same path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MIBERA.Workflow.Data;
using MIBERA.Workflow.Configuration;

namespace MIBERA.Workflow.Utility
{
    public class Configuration
    {
        // field
        private List<ConnectionString> connectionStrings;
        /// <summary>
        /// Path read by OpenConfiguration and overwritten by Save.
        /// </summary>
        private string configFilePath = string.Empty;

        public Configuration(string configFilePath)
        {
            this.configFilePath = configFilePath;
            // Starts with an empty list, so Save on a fresh Configuration writes a section with no
            // entries.
            this.connectionStrings = new List<ConnectionString>(0);
        }

        // method saves and persists the changes made to the configuration
        public void Save()
        {
            // A brand-new document is built, so saving replaces the whole file and drops anything
            // outside the connectionStrings section.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes"));

            XmlElement rootElement = null;
            rootElement = xmlDocument.CreateElement("configuration");

            XmlElement itemsElement = xmlDocument.CreateElement("connectionStrings");
            // A leading clear element makes a .NET configuration reader drop inherited connection
            // strings before the add entries.
            itemsElement.AppendChild(xmlDocument.CreateElement("clear"));

            XmlElement itemElement;

            XmlAttribute attribute;

            // add items
            foreach (ConnectionString connectionString in ConnectionStrings)
            {
                itemElement = xmlDocument.CreateElement("add");

                attribute = xmlDocument.CreateAttribute("name");
                attribute.Value = connectionString.Name;
                itemElement.Attributes.Append(attribute);

                attribute = xmlDocument.CreateAttribute("connectionString");
                attribute.Value = connectionString.ConnectionStringText;
                itemElement.Attributes.Append(attribute);

                attribute = xmlDocument.CreateAttribute("providerName");
                // The provider is written as its enum name, e.g. SQLServer, which
                // OpenConfiguration parses back with Enum.Parse.
                attribute.Value = connectionString.DataSourceProvider.ToString();
                itemElement.Attributes.Append(attribute);

                itemsElement.AppendChild(itemElement);
            }

            //add items element to root element
            rootElement.AppendChild(itemsElement);

            // add root element to document
            xmlDocument.AppendChild(rootElement);

            // persist document
            XmlTextWriter xmlTextWriter = new XmlTextWriter(configFilePath, Encoding.UTF8);
            // Indented output writes each element on its own line.
            xmlTextWriter.Formatting = Formatting.Indented;

            try
            {
                xmlDocument.WriteTo(xmlTextWriter);
            }
            catch
            {
                throw;
            }
            finally
            {
                // delete objects
                if (xmlTextWriter != null)
                {
                    // The finally block flushes and closes the writer even when writing fails, so
                    // the file is released.
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                    xmlTextWriter = null;
                    xmlDocument = null;
                }
            }
        }
        
        //get/set the configured connections
        public List<ConnectionString> ConnectionStrings
        {
            get
            {
                return this.connectionStrings;
            }
            set
            {
                this.connectionStrings = value;
            }
        }
    }

    public static class ConfigurationUtility
    {
        public static Configuration OpenConfiguration(string configFilePath)
        {
            Configuration config = new Configuration(configFilePath);

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, loading fetches no external resources such as DTDs referenced by
            // the file.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(configFilePath);

            // If the root has no connectionStrings child, connections is null and the next line
            // throws NullReferenceException.
            XmlNode connections = xmlDocument.DocumentElement.SelectSingleNode("connectionStrings");

            XmlNodeList elements = connections.SelectNodes("add");

            // add items
            DataSource dataSourceProvider;

            foreach (XmlNode element in elements)
            {
                // providerName must exactly match a ProviderType member name, including case, or
                // Enum.Parse throws ArgumentException; a missing attribute throws
                // NullReferenceException.
                dataSourceProvider = new DataSource(element.Attributes["providerName"].Value, (DatabaseConfig.ProviderType)Enum.Parse(typeof(DatabaseConfig.ProviderType), element.Attributes["providerName"].Value));

                // Each add element becomes one ConnectionString in file order, built from its
                // name, connection string text and parsed provider.
                config.ConnectionStrings.Add(new ConnectionString(element.Attributes["name"].Value, element.Attributes["connectionString"].Value, (DatabaseConfig.ProviderType)Enum.Parse(typeof(DatabaseConfig.ProviderType), element.Attributes["providerName"].Value)));
            }

            return config;
        }
    }
}
