using System;
using System.Configuration;
using System.IO;
using System.Xml;

namespace MIBERA.Tests
{
    /// <summary>
    /// Edits the test run's copy of the settings file (the one the app setting
    /// MiberaWorkflowConfiguration names, copied from config/ into the output folder) for the
    /// length of a using block, and puts the original text back afterwards.
    /// </summary>
    sealed class SettingsCopy : IDisposable
    {
        public readonly string Path = ConfigurationManager.AppSettings["MiberaWorkflowConfiguration"];
        readonly string original;

        public SettingsCopy(Action<XmlDocument> edit)
        {
            original = File.ReadAllText(Path);
            XmlDocument doc = new XmlDocument();
            doc.Load(Path);
            edit(doc);
            doc.Save(Path);
        }

        public void Dispose()
        {
            File.WriteAllText(Path, original);
        }
    }
}
