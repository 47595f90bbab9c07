/*
 * Checks that each static settings class reads the expected values from the test copy of the
 * settings file, and that changes reach later reads. Tests that alter settings either edit the
 * file inside a SettingsCopy block, which puts the original text back on dispose, or override an
 * entry with Configuration.Change and set it back afterwards.
 */
using System.IO;
using MIBERA.Workflow.Configuration;
using Xunit;

namespace MIBERA.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, so no class sharing the Settings collection
    /// runs while one of these tests has the file or an entry changed.
    /// </summary>
    [Collection("Settings")]
    public class SettingsTests
    {
        [Fact]
        public void ActivitiesConfigReadsItsSection()
        {
            Assert.Equal(@"var\pages", ActivitiesConfig.ExtractPagePath);
            Assert.Equal("config/ConnectionStrings.config", ActivitiesConfig.ConnectionStringsConfigFilePath);
            Assert.Equal("MM/dd/yyyy", ActivitiesConfig.DateFormat);
        }

        [Fact]
        public void DesignerConfigReadsItsSection()
        {
            Assert.Equal(60, DesignerConfig.DefaultDelayTimeMin);
            Assert.Equal(@"var\designer\workflow.xoml", DesignerConfig.XmolFilePathandName);
            Assert.Equal(@"var\designer\server", DesignerConfig.ServerLocalPath);
        }

        [Fact]
        public void WatcherConfigReadsItsSection()
        {
            Assert.Equal(30000, WatcherConfig.Timeout);
            Assert.False(WatcherConfig.EnableDebug);
            Assert.Equal("/Workflow", WatcherConfig.WorkflowVirtualPath);
        }

        [Fact]
        public void MonitorConfigReadsItsSectionAndTheDatabaseUser()
        {
            Assert.Equal(5000, MonitorConfig.PollingInterval);
            Assert.Equal("mibera", MonitorConfig.DatabaseName);
            Assert.True(MonitorConfig.AutoSelectLatest);
            Assert.Equal("wfl", MonitorConfig.UserID);
        }

        [Fact]
        public void DatabaseConfigTellsTheProviderByItsName()
        {
            // The provider type is derived from the providerName attribute of the WorkflowDB
            // element, which here names the Oracle provider.
            Assert.Equal("Data Source=127.0.0.1:55432/mibera;User ID=wfl;Password=wfl", DatabaseConfig.WorkflowDBConnectionString);
            Assert.Equal(DatabaseConfig.ProviderType.Oracle, DatabaseConfig.DataBaseType);
            // After providerName is rewritten to System.Data.SqlClient, the very next read returns
            // SQLServer, so DataBaseType is looked up from the file on each read; the copy is
            // restored when the using block ends.
            using (new SettingsCopy(d => d.SelectSingleNode("//MiberaWorkflowDB/WorkflowDB").Attributes["providerName"].Value = "System.Data.SqlClient"))
                Assert.Equal(DatabaseConfig.ProviderType.SQLServer, DatabaseConfig.DataBaseType);
        }

        [Fact]
        public void DmsConfigReadsItsSectionAndGroupList()
        {
            Assert.Equal(@"var\dms\cabinets", DmsConfig.CabinetsPath);
            Assert.True(DmsConfig.DMSAndWorkflowIntegration);
            // The comma-separated entry "1,2,3" gives the three numbers in order, and an empty
            // entry gives an empty collection.
            Assert.Equal(new[] { 1, 2, 3 }, DmsConfig.GroupIDs);
            // The finally block puts the entry back so later tests still see 1,2,3 even if the
            // empty-list assertion fails.
            try
            {
                Configuration.Change("MiberaDms", "GroupIDs", "");       // no groups
                Assert.Empty(DmsConfig.GroupIDs);
            }
            finally { Configuration.Change("MiberaDms", "GroupIDs", "1,2,3"); }
        }

        [Fact]
        public void DocumentScannerConfigReadsItsSection()
        {
            Assert.Equal(@"var\scanner\inward", DocumentScannerConfig.InwardFilePath);
            Assert.Equal("/scanner/outward", DocumentScannerConfig.OutwardVirtualFilePath);
        }

        [Fact]
        public void MiberaMailMsgReadsItsSection()
        {
            Assert.Equal(2525, MiberaMailMsg.SmtpPort);
            Assert.Equal("127.0.0.1", MiberaMailMsg.SmtpHost);
            Assert.True(MiberaMailMsg.EnableSendMsg);
            // SubjectTemplate takes the request kind as {0} and the request number as {1}.
            Assert.Equal("Leave (Request No. 7)", string.Format(MiberaMailMsg.SubjectTemplate, "Leave", 7));
            Assert.Contains("A new request is waiting your action", MiberaMailMsg.ActionBodyTemplate);
            Assert.Contains("Process.aspx", MiberaMailMsg.DummyPageVPath);
        }

        [Fact]
        public void WebServiceConfigReadsItsSectionAndServiceIdleWritesTheFile()
        {
            Assert.Equal(60000, WebServiceConfig.FaxTimerInterval);
            Assert.Equal(".pdf", WebServiceConfig.DocumentExtension);
            // The copy makes no edit; it only snapshots the file, because setting ServiceIdle
            // writes the new value into it.
            using (SettingsCopy copy = new SettingsCopy(d => { }))
            {
                WebServiceConfig.ServiceIdle = false;
                Assert.False(WebServiceConfig.ServiceIdle);
                Assert.Contains("<ServiceIdle>False</ServiceIdle>", File.ReadAllText(copy.Path));
            }
            // With the original text back, the getter reads True again, so ServiceIdle is read
            // from the file, not from a value kept by the setter.
            Assert.True(WebServiceConfig.ServiceIdle);
        }

        [Fact]
        public void WebsiteConfigReadsItsSection()
        {
            Assert.Equal(@"var\", WebsiteConfig.ErrorLogPath);
            Assert.False(WebsiteConfig.HRIntegrated);
            Assert.Equal(30, WebsiteConfig.DaysDifferenceinSearch);
            Assert.Equal(10485760d, WebsiteConfig.MaxFileUploadSize);
        }

        [Fact]
        public void WorkflowEngineConfigAndActiveDirectoryReadTheirSections()
        {
            Assert.Equal("/scripts/iframe-enable-controls.js", WorkflowEngineConfig.IFrameEnableControlsJSPath);
            Assert.Equal("MIBERA", ActiveDirectory.Domain);
            Assert.Equal("manager", ActiveDirectory.ManagerAttribute);
        }

        [Fact]
        public void ChangeOverridesACachedEntryAndIgnoresUnknownNames()
        {
            // The section name given to Change is matched without regard to case, since the
            // lower-case call still takes effect.
            Assert.Equal(@"var\attachments", WebsiteConfig.AttachmentPath);
            Configuration.Change("miberawebsite", "AttachmentsPath", "elsewhere");
            Assert.Equal("elsewhere", WebsiteConfig.AttachmentPath);
            // Unknown section or entry names throw nothing and leave the existing override in
            // place.
            Configuration.Change("NoSuchSection", "AttachmentsPath", "other");
            Configuration.Change("MiberaWebsite", "NoSuchEntry", "other");
            Assert.Equal("elsewhere", WebsiteConfig.AttachmentPath);
            // An empty value makes AttachmentPath read the file's value again.
            Configuration.Change("MiberaWebsite", "AttachmentsPath", "");
            Assert.Equal(@"var\attachments", WebsiteConfig.AttachmentPath);
        }
    }
}
