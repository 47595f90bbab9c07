/*
 * Runs ErrorLogHandler's XML error log end to end: appending entries, reading them back as a
 * DataSet, refusing a non-XML path and archiving on clear. It works under a fresh GUID folder that
 * is deleted at the end.
 */
using System;
using System.IO;
using MIBERA.Workflow.Configuration;
using Xunit;

namespace MIBERA.Tests
{
    public class ErrorLogTests
    {
        [Fact]
        public void XmlLogAppendsReadsBackAndArchivesOnClear()
        {
            // Built as the activities build it: the settings' ErrorLogPath and '\' separators.
            string root = WebsiteConfig.ErrorLogPath + Guid.NewGuid();
            // log keeps the '\' separators the handler is given; dir is the same root with the
            // host's separator, for checking files directly.
            string log = root + "\\Activites Log\\ErrorLog.xml", dir = root.Replace('\\', Path.DirectorySeparatorChar);
            ErrorLogHandler handler = new ErrorLogHandler();

            // Each insert returns the new entry's index, 0 and then 1. A .txt path returns -65000
            // and writes no file.
            Assert.Equal(0, handler.nInsertToLog(log, "Page1", "first", "trace1", "USER1"));
            Assert.Equal(1, handler.nInsertToLog(log, "Page2", "second", "trace2", "USER2"));
            Assert.Equal(-65000, handler.nInsertToLog(root + "\\ErrorLog.txt", "Page", "msg", "trace", "USER"));
            Assert.False(File.Exists(Path.Combine(dir, "ErrorLog.txt")));

            var errors = handler.dsGetErrorLogData(log).Tables["Error"];
            Assert.Equal(2, errors.Rows.Count);
            Assert.Equal("second", errors.Rows[1]["Msg"]);
            Assert.Equal("USER1", errors.Rows[0]["Client"]);

            // Clearing with true copies both entries into a single file under Error Archive and
            // leaves a log whose ErrCount is "0". A path that does not exist reads as null.
            handler.vClearLog(log, true);
            string archive = Assert.Single(Directory.GetFiles(Path.Combine(dir, "Activites Log", "Error Archive")));
            Assert.Contains("first", File.ReadAllText(archive));
            Assert.Contains("second", File.ReadAllText(archive));
            var cleared = handler.dsGetErrorLogData(log);
            Assert.True(cleared.Tables["Error"] == null || cleared.Tables["Error"].Rows.Count == 0);
            Assert.Equal("0", cleared.Tables["Count"].Rows[0]["ErrCount"]);
            Assert.Null(handler.dsGetErrorLogData(root + "\\missing.xml"));
            Directory.Delete(dir, true);
        }
    }
}
