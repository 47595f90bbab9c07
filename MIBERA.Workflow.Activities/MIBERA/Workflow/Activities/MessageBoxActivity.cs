/*
 * Shows a browser alert from a workflow step. Execute runs inside an ASP.NET request, takes the
 * current page handler and registers a startup script that alerts the Message value. It then
 * closes at once, without waiting for the user.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web;

namespace MIBERA.Workflow.Activities
{
    [ActivityValidator(typeof(MessageBoxActivityValidator))]
    [Designer(typeof(MessageBoxActivityDesigner), typeof(IDesigner))]
    [ToolboxBitmap(typeof(MessageBoxActivity), "ToolboxResources.MessageBoxActivity.bmp")]
    public class MessageBoxActivity : Activity
    {
        public MessageBoxActivity()
        {
            InitializeComponent();
        }



        public static readonly System.Workflow.ComponentModel.DependencyProperty MessageProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Message", typeof(string), typeof(MessageBoxActivity));
        public string Message
        {
            get
            {
                return (string)base.GetValue(MessageProperty);
            }
            set
            {
                base.SetValue(MessageProperty, value);
            }
        }

        private void Client_Alert()
        {
            string sScript=null;

            // Needs an active HTTP request whose handler is a Page; outside one,
            // HttpContext.Current is null or the cast fails.
            Page objPage = (Page)HttpContext.Current.Handler;
           sScript = "<script language=javascript>";
        

          // The message is JavaScript-encoded, so quotes or line breaks in it stay inside the
          // alert's string literal.
          sScript =sScript+ " alert('" + HttpUtility.JavaScriptStringEncode(Message) + "');";

            sScript += "</script>";

            // The key is fixed, so on one page only the first script registered under "startup"
            // for this page type is kept.
            objPage.ClientScript.RegisterStartupScript(objPage.GetType(), "startup", sScript);


        }
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            Client_Alert();
            return ActivityExecutionStatus.Closed;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "MessageBoxActivity";
        }
    }
}
