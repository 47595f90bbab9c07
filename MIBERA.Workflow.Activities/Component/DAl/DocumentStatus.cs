/*
 * Assigns each document status a fixed integer code from 1 to 9; no member is 0, so a default
 * value matches no status.
 */
using System.Workflow.Activities;
using System.Web;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Xml.Schema;
using MIBERA.Workflow.Configuration;


namespace Component.DAl
{
    public enum DocumentStatus : int
    {
        Approve = 1,
        Reject = 2,
        Assign = 3,
        Paused = 4,
        Resumed = 5,
        Notified = 6,
        SentBack = 7,
        Terminated = 8,
        Absent = 9
    }
}
