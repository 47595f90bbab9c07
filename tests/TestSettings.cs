using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Xml;

namespace MIBERA.Tests
{
    /// <summary>
    /// Points the app setting MiberaWorkflowConfiguration at an edited copy of config/ for the
    /// length of a using block, so a test can read another value or let a setter write.
    /// </summary>
    sealed class SettingsCopy : IDisposable
    {
        const string Key = "MiberaWorkflowConfiguration";
        readonly string original;
        public readonly string Path;

        public SettingsCopy(Action<XmlDocument> edit)
        {
            original = ConfigurationManager.AppSettings[Key];
            XmlDocument doc = new XmlDocument();
            doc.Load(original);
            edit(doc);
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".config");
            doc.Save(Path);
            Set(Path);
        }

        static void Set(string value)
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            typeof(NameObjectCollectionBase).GetProperty("IsReadOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(settings, false);
            settings[Key] = value;
        }

        public void Dispose()
        {
            Set(original);
            File.Delete(Path);
        }
    }
}
