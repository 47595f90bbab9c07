/*
 * Drives the activity library's property editors the way the property grid does. Each test gets a
 * UITypeEditor from a property's descriptor, wraps the activity and property in a
 * DesignTimeTests.Grid context, and calls EditValue while a User object answers, in order, each
 * modal form the editor opens. The User's steps run on the UI thread, one per form that reaches
 * the top, and its Dispose asserts that every step was used. DropDown takes the grid's part for
 * editors that show a list instead of a dialog. The xunit collection keeps these tests from
 * running in parallel with other tests that change the shared settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using MIBERA.Workflow.Activities;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Data;
using MIBERA.Workflow.Utility;
using Xunit;
using Settings = MIBERA.Workflow.Configuration.Configuration;

namespace MIBERA.Tests
{
    /// <summary>The property editors and their dialogs, driven from code under Xvfb as a user at the property grid would.</summary>
    [Collection("Settings")]
    public class DesignDialogTests
    {
        /// <summary>
        /// Find searches nested controls too, and Single throws when the name matches no control or
        /// several, so a renamed or duplicated control fails the test at once.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control { return (T)form.Controls.Find(name, true).Single(); }

        /// <summary>
        /// The editor comes from the descriptor as TypeDescriptor reports it, which is the same
        /// route the grid takes; the descriptor is handed back so the caller can build the Grid
        /// context.
        /// </summary>
        static UITypeEditor Editor(object component, string property, out PropertyDescriptor descriptor)
        {
            descriptor = TypeDescriptor.GetProperties(component)[property];
            return (UITypeEditor)descriptor.GetEditor(typeof(UITypeEditor));
        }

        [Fact]
        public void ConnectionStringEditorListsTestsAndSavesConnections()
        {
            // A fresh temporary folder for each run means the file does not exist yet, which the
            // first two assertions depend on.
            string file = Path.Combine(Path.GetTempPath(), "t7-" + Guid.NewGuid().ToString("N"), "ConnectionStrings.config");
            // Points the connection dialog at the temporary file; the finally block puts the
            // setting back and deletes the folder.
            Settings.Change("MiberaActivities", "ConnectionStringsConfigFilePath", file);
            try
            {
                Assert.Equal(0, new ConnectionStringDialog().Controls.Find("ddlConnectionList", true).Cast<ComboBox>().Single().Items.Count);
                Assert.Empty(ConfigurationUtility.OpenConfiguration(file).ConnectionStrings);   // a missing file is created empty
                // Opening the file has already created it and its folder, so the copy can
                // overwrite it with the config file shipped in the output folder.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "ConnectionStrings.config"), file, true);

                DatabaseActivity activity = new DatabaseActivity();
                PropertyDescriptor property;
                UITypeEditor editor = Editor(activity, "ConnectionString", out property);
                // The Data Source of the workflow database's connection string gives one server
                // name that works and, with a suffix, one that does not.
                string server = new Oracle.DataAccess.Client.OracleConnectionStringBuilder(DatabaseConfig.WorkflowDBConnectionString)["Data Source"].ToString();
                string[] saved = null;
                List<string> answers = new List<string>();
                ConnectionString chosen;
                // The steps alternate between dialog and message box. A step runs only when a
                // different form is on top, so after a box closes the same dialog takes the next
                // step.
                using (new User(
                    dialog =>
                    {
                        ComboBox list = Find<ComboBox>(dialog, "ddlConnectionList");
                        saved = list.Items.Cast<ConnectionString>().Select(c => c.Name).ToArray();
                        // Index 1 because entry 0 is the blank item, as the assertion on saved
                        // shows.
                        list.SelectedIndex = 1;                              // fills the fields from the saved connection
                        Find<Button>(dialog, "btnTestConnection").PerformClick();
                    },
                    box => { answers.Add(box.Text); box.Close(); },
                    dialog =>
                    {
                        // An unknown server makes the test fail, which the second message box
                        // reports.
                        Find<TextBox>(dialog, "txtServerName").Text = server + "_t7_nosuch";
                        Find<Button>(dialog, "btnTestConnection").PerformClick();
                    },
                    box => { answers.Add(box.Text); box.Close(); },
                    dialog =>
                    {
                        Find<TextBox>(dialog, "txtServerName").Text = server;
                        Find<Button>(dialog, "btnOk").PerformClick();
                    }))
                    chosen = (ConnectionString)editor.EditValue(new DesignTimeTests.Grid(activity, property), null, activity.ConnectionString);

                // The list holds a blank entry first, then the single connection from the copied
                // file.
                Assert.Equal(new[] { "", "WorkflowDB" }, saved);
                // box.Text is the message box's caption: the first test shows one caption, the
                // failing test a different one.
                Assert.Equal(new[] { "Test Connection", "Unable to open connection" }, answers);
                Assert.Equal(DatabaseConfig.ProviderType.Oracle, chosen.DataSourceProvider);
                // OK appended a second connection named "wfl/" plus the server, after the copied
                // one, instead of replacing it.
                Assert.Equal(new[] { "WorkflowDB", "wfl/" + server }, ConfigurationUtility.OpenConfiguration(file).ConnectionStrings.Select(c => c.Name));
                Assert.True(ConnectionUtility.TestConnection(DatabaseConfig.ProviderType.Oracle, ConfigurationUtility.OpenConfiguration(file).ConnectionStrings[1].ConnectionStringText));
                Assert.Equal(chosen.ConnectionStringText, ConfigurationUtility.OpenConfiguration(file).ConnectionStrings[1].ConnectionStringText);

                // Same, not Equal: the editor hands back the very object it was given.
                using (new User(dialog => Find<Button>(dialog, "btnCancel").PerformClick()))   // cancel keeps the value
                    Assert.Same(chosen, editor.EditValue(new DesignTimeTests.Grid(activity, property), null, chosen));
            }
            finally
            {
                // Both cleanup steps run even when an assertion fails, so later tests in the
                // collection do not read this temporary path.
                Settings.Change("MiberaActivities", "ConnectionStringsConfigFilePath", "");
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void WebServiceURLEditorAcceptsAUrlThatAnswers()
        {
            // Port 1 on the loopback address gives a URL that refuses connections.
            WebServiceActivity activity = new WebServiceActivity { URL = "http://127.0.0.1:1/old.asmx" };
            PropertyDescriptor property;
            UITypeEditor editor = Editor(activity, "URL", out property);
            using (DesignTimeTests.Service service = new DesignTimeTests.Service())
            {
                List<string> refused = new List<string>();
                using (new User(
                    dialog => Find<Button>(dialog, "btnOk").PerformClick(),  // the old URL does not answer
                    box => { refused.Add(box.GetType().Name); box.Close(); },
                    dialog =>
                    {
                        // The spaces around the URL are gone from the returned value, so the
                        // editor trims what is typed.
                        Find<TextBox>(dialog, "txtServiceURL").Text = " " + service.Url + " ";
                        Find<Button>(dialog, "btnOk").PerformClick();
                    }))
                    Assert.Equal(service.Url, editor.EditValue(new DesignTimeTests.Grid(activity, property), null, activity.URL));
                Assert.Single(refused);
                // Closing the dialog without OK returns the value that was passed in.
                using (new User(dialog => dialog.Close()))
                    Assert.Equal(activity.URL, editor.EditValue(new DesignTimeTests.Grid(activity, property), null, activity.URL));
            }
        }

        [Fact]
        public void FileAndEnumEditorsReturnWhatIsPicked()
        {
            ImportPageActivity page = new ImportPageActivity();
            PropertyDescriptor property;
            UITypeEditor drive = Editor(page, "FilePath", out property);
            using (new User(dialog =>                                        // Mono's file dialog: type the name, press Open
            {
                // The exact-type test leaves out controls derived from ComboBox, and the
                // empty-text test leaves out combo boxes already showing a value, which leaves the
                // file-name box.
                dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = DesignTimeTests.Page;
                ((Button)dialog.AcceptButton).PerformClick();
            }))
                Assert.Equal(DesignTimeTests.Page, drive.EditValue(new DesignTimeTests.Grid(page, property), null, null));
            using (new User(dialog => dialog.Close()))                       // cancelled: the value stays
                Assert.Equal("kept.aspx", drive.EditValue(new DesignTimeTests.Grid(page, property), null, "kept.aspx"));

            // DriveEditorNew is created directly, not through the descriptor, and its dialog has a
            // single TextBox that takes the path.
            using (new User(dialog =>
            {
                dialog.Controls.OfType<TextBox>().Single().Text = DesignTimeTests.Page;
                ((Button)dialog.AcceptButton).PerformClick();
            }))
                Assert.Equal(DesignTimeTests.Page, new DriveEditorNew().EditValue(new DesignTimeTests.Grid(page, property), null, null));

            DatabaseActivity database = new DatabaseActivity();
            PropertyDescriptor commandType = TypeDescriptor.GetProperties(database)["CommandType"];
            FlaggedEnumEditor flags = new FlaggedEnumEditor();
            // DropDown style means the editor calls DropDownControl on the editor service rather
            // than showing a dialog.
            Assert.Equal(UITypeEditorEditStyle.DropDown, flags.GetEditStyle(new DesignTimeTests.Grid(database)));
            DropDown pick = new DropDown("Text");
            // The current value is StoredProcedure, but picking "Text" in the list makes the
            // editor return CommandType.Text.
            Assert.Equal(CommandType.Text, flags.EditValue(new DesignTimeTests.Grid(database, commandType), pick, CommandType.StoredProcedure));
            Assert.Equal(Enum.GetNames(typeof(CommandType)), pick.Offered);
            // With no item selected, the editor returns the value it was given.
            Assert.Equal(CommandType.TableDirect, flags.EditValue(new DesignTimeTests.Grid(database, commandType), new DropDown(null), CommandType.TableDirect));   // nothing picked
        }

        /// <summary>The property grid's drop-down: shows the editor's list and picks one of its names (or none).</summary>
        sealed class DropDown : IWindowsFormsEditorService, IServiceProvider
        {
            /// <summary>
            /// A null choice leaves the list with no selection.
            /// </summary>
            readonly string choice;
            /// <summary>
            /// Filled by DropDownControl with the names the editor offered, in list order.
            /// </summary>
            public string[] Offered;
            public DropDown(string choice) { this.choice = choice; }
            /// <summary>
            /// Only the editor service is offered; every other service request gets null.
            /// </summary>
            public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
            public void DropDownControl(Control control)
            {
                // The cast means an editor that drops down any control other than a ListBox throws
                // InvalidCastException here.
                ListBox list = (ListBox)control;
                Offered = list.Items.Cast<string>().ToArray();
                if (choice != null) list.SelectedItem = choice;
            }
            public void CloseDropDown() { }
            /// <summary>
            /// Dialog-based editors still get their form shown modally.
            /// </summary>
            public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
        }

        /// <summary>
        /// Plays the user at modal forms: each time another form comes on top, the next step runs on
        /// it. A form left open for 20 seconds is closed, so a test fails instead of hanging.
        /// </summary>
        sealed class User : IDisposable
        {
            readonly Queue<Action<Form>> steps;
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread through whatever message loop is
            /// running, so polling goes on while EditValue is blocked inside a modal dialog's
            /// ShowDialog.
            /// </summary>
            readonly Timer timer = new Timer { Interval = 50 };
            /// <summary>
            /// Measures the time since the last step was handed out, or since construction.
            /// </summary>
            readonly Stopwatch waiting = Stopwatch.StartNew();
            /// <summary>
            /// The form the previous step ran on; the same form on top again gets no new step until
            /// another form has come up in between.
            /// </summary>
            Form last;

            public User(params Action<Form>[] steps)
            {
                this.steps = new Queue<Action<Form>>(steps);
                timer.Tick += (s, e) =>
                {
                    // OpenForms lists forms in the order they opened, so the last visible one is
                    // the modal form opened most recently; hidden forms are skipped.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (top == null) return;
                    // With no steps left, the tick only watches the timeout.
                    if (top != last && this.steps.Count > 0)
                    {
                        last = top;
                        waiting.Restart();
                        Action<Form> step = this.steps.Dequeue();
                        // The step is posted to the form's thread rather than run inside the tick,
                        // so the handler returns before a click opens the next modal form.
                        top.BeginInvoke(new Action(() => step(top)));
                    }
                    else if (waiting.Elapsed.TotalSeconds > 20)
                        top.Close();
                };
                timer.Start();
            }

            public void Dispose()
            {
                // The timer is disposed first, so no step runs during the check; any steps left
                // mean a form the test expected never appeared.
                timer.Dispose();
                Assert.Empty(steps);
            }
        }
    }
}
