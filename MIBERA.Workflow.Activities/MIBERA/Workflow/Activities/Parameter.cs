/*
 * Holds a named, typed parameter value and copies stored document values onto a workflow's root
 * activity. LoadWorkflowParameters reads the root's Document property by reflection and fetches
 * that document's control rows by its ID. For each row whose Control_Id matches a public property
 * name on the root type, it sets that property to the row's Control_Value; rows with no match are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Workflow.ComponentModel;

namespace MIBERA.Workflow.Activities
{
    [Serializable]
    public class Parameter
    {
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                this.name = value;
            }
        }
        private ParameterType type;
        public ParameterType Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        private string _value;
        [Browsable(true)]
        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
            }
        }


    }
    public static class WorkflowParameters
    {
        public static void LoadWorkflowParameters(System.Workflow.ComponentModel.CompositeActivity oParentActivity)
        {
            // Stays -1 in the log message when the failure happens before the document ID is read.
            int docId = -1;

            try
            {
                Type typeActivity = oParentActivity.GetType();
                // Throws if the root type has no Document property. A Document that is not an
                // IDocument becomes null and fails on the next read of ID.
                object document = typeActivity.GetProperty("Document").GetValue(oParentActivity, null);

                MIBERA.Workflow.DocumentBase.IDocument doc = document as MIBERA.Workflow.DocumentBase.IDocument;

                docId = doc.ID;

                List<MIBERA.Workflow.WorkflowDocument.DocumentParameters> lstParams =
                    MIBERA.Workflow.WorkflowDocument.OracleDocumentDataAccess.GetDocumentControls(docId);

                foreach (MIBERA.Workflow.WorkflowDocument.DocumentParameters prm in lstParams)
                {
                    System.Reflection.PropertyInfo oProperty = typeActivity.GetProperty(prm.Control_Id);

                    // The property must accept the stored value as it is, since no type conversion
                    // is done here.
                    if (oProperty != null)
                        oProperty.SetValue(oParentActivity, prm.Control_Value, null);

                }
            }
            catch (Exception e)
            {
                MIBERA.Workflow.Configuration.ErrorLogHandler objLogHanlder = new MIBERA.Workflow.Configuration.ErrorLogHandler();
                objLogHanlder.nInsertToLog(
                    Configuration.WebsiteConfig.ErrorLogPath + "Activites Log\\ErrorLog.xml", "Parameter Class"
                    , "Document ID = " + docId + e.Message, e.StackTrace, "DocumentID=" + docId);

                // Every failure is first written to the XML error log and then rethrown to the
                // caller.
                throw e;

            }
        }
    }
}
