/*
 * Exercises the activities' design-time behaviour through a WorkflowDesignHost: designers are
 * created, laid out and painted into bitmaps, validators run before and after an activity joins a
 * workflow, and property descriptors from the host are read and set the way a property grid would.
 * Several tests first put rows into the workflow database through Db and then check that the
 * grid's drop-down lists and dynamic properties reflect those rows. Setting a property that
 * changes what a designer shows raises TypeDescriptor.Refreshed, which the tests count. Grid, the
 * descriptor context for converters and editors, and Service, a loopback endpoint serving a fixed
 * WSDL, are shared with DesignDialogTests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using MIBERA.Workflow.Activities;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Data;
using Xunit;

namespace MIBERA.Tests
{
    /// <summary>The activity library's design-time half on the WF3 stand-in's designer host.</summary>
    public class DesignTimeTests
    {
        /// <summary>
        /// xunit builds a new test-class instance for each test, so each test gets its own host and
        /// no designers carry over.
        /// </summary>
        readonly WorkflowDesignHost host = new WorkflowDesignHost(null);

        /// <summary>
        /// Three folders up from the output folder into data; tests append ".missing" to this path
        /// to get a page that cannot be read.
        /// </summary>
        internal static readonly string Page = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "data", "T7Form.aspx"));

        /// <summary>
        /// Descriptors come from the designer through the host rather than from the activity alone,
        /// so properties the designer adds, such as parameters and page fields, are included.
        /// </summary>
        PropertyDescriptorCollection Properties(Activity activity) { return host.GetProperties(host.CreateDesigner(activity)); }

        // The grid's drop-down list for a property of the activity, as its converter gives it.
        string[] List(Activity activity, string property)
        {
            // The context has the activity but no property descriptor. A converter that offers no
            // values returns null, for example WebMethods before a URL is set.
            TypeConverter.StandardValuesCollection values = Properties(activity)[property].Converter.GetStandardValues(new Grid(activity));
            return values == null ? null : values.Cast<string>().ToArray();
        }

        static EmployeeActivity Employee(string name)
        {
            EmployeeActivity employee = new EmployeeActivity();
            employee.SetValue(EmployeeActivity.EmployeeNameProperty, name);     // as loaded from markup: no lookup in the grid's lists
            return employee;
        }

        /// <summary>
        /// Convert.ToInt32 accepts the scalar whether the id column comes back as int or as long.
        /// </summary>
        static int Id(string sql, params object[] args) { return Convert.ToInt32(Db.Scalar(sql, args)); }

        [Fact]
        public void EveryDesignerPaintsItsBoxIconAndCaption()
        {
            Activity[] activities = { new ApproveDocumentActivity(), new RejectDocumentActivity(), new AssignDocumentActivity(), new AutoAssignActivity { EmployeeUserName = "ADOE" },
                new InitiatorActivity(), Employee("Ann Doe"), new ManagerActivity { Position = "3-Director" }, new PositionActivity { Position = "3-Director" },
                new GroupActivity { GroupName = "Reviewers" }, new DepartmentActivity { DepartmentName = "2-Audit" }, new DatabaseActivity(), new WebServiceActivity(),
                new ImportPageActivity(), new WFLObjectsActivity { ObjectName = "T7_Orders" }, new SendEmailActivity(), new MessageBoxActivity(), new RedirectActivity() };
            foreach (Activity activity in activities)
                using (Bitmap bitmap = new Bitmap(100, 80))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    ActivityDesigner designer = host.CreateDesigner(activity);
                    // Laying out at (10, 10) must give every designer an 80 by 60 box, which then
                    // spans x 10 to 90 and y 10 to 70.
                    Assert.Equal(new Size(80, 60), host.Layout(designer, graphics, new Point(10, 10)));
                    host.Paint(designer, graphics);
                    // The point (10 + 24 + 8, 10 + 8), that is (42, 18), must still be white after
                    // painting; the message names the activity that failed.
                    Assert.True(bitmap.GetPixel(10 + 24 + 8, 10 + 8).ToArgb() == Color.White.ToArgb(), activity.GetType().Name + ": icon");
                    // Counts dark pixels, with brightness under 0.3, in the band from y 34 to 69
                    // across the box; more than 20 counts as a drawn caption.
                    int caption = 0;
                    for (int x = 10; x < 90; x++)
                        for (int y = 34; y < 70; y++)
                            if (bitmap.GetPixel(x, y).GetBrightness() < 0.3) caption++;
                    Assert.True(caption > 20, activity.GetType().Name + ": caption");
                }
        }

        [Fact]
        public void ValidatorsRequireTheirPropertiesOnceTheActivityHasAParent()
        {
            // Each value is the property names of the expected errors joined by spaces, in the
            // order the validator reports them; an empty string means no errors.
            var expected = new Dictionary<Activity, string> {
                { new ApproveDocumentActivity(), "" }, { new RejectDocumentActivity(), "" }, { new AutoAssignActivity(), "EmployeeUserName" },
                { new DatabaseActivity(), "ConnectionString" }, { new DepartmentActivity(), "" }, { new EmployeeActivity(), "EmployeeName UserName" },
                { new GroupActivity(), "GroupName" }, { new ImportPageActivity(), "FilePath ActionButton" }, { new ManagerActivity(), "EmployeeUserName" },
                { new MessageBoxActivity(), "" }, { new PositionActivity(), "Position" }, { new RedirectActivity(), "" },
                { new SendEmailActivity(), "From To Subject" }, { new WFLObjectsActivity(), "ObjectName" }, { new WebServiceActivity(), "URL WebMethods" } };
            CompositeActivity workflow = new CompositeActivity();
            foreach (var item in expected)
            {
                Assert.Empty(host.Validate(item.Key));                       // still in the toolbox: not checked
                // Adding the activity to a CompositeActivity gives it a parent, and from then on
                // its validator reports missing properties.
                workflow.Activities.Add(item.Key);
                Assert.Equal(item.Value, string.Join(" ", host.Validate(item.Key).Select(e => e.PropertyName)));
                // The validator's type is found by naming convention, the activity type's name
                // plus "Validator", in the assembly that holds ListSerializer.
                Type validator = typeof(ListSerializer).Assembly.GetType("MIBERA.Workflow.Activities." + item.Key.GetType().Name + "Validator");
                if (!(item.Key is DatabaseActivity || item.Key is WebServiceActivity))   // the two that take any object
                    Assert.Throws<ArgumentException>(() => ((ActivityValidator)Activator.CreateInstance(validator, true)).Validate(new ValidationManager(host), new InitiatorActivity()));
            }

            ManagerActivity bound = new ManagerActivity();
            // An empty ActivityBind on EmployeeUserName is enough to meet the requirement, even
            // with no value set.
            bound.SetBinding(ManagerActivity.EmployeeUserNameProperty, new ActivityBind());
            workflow.Activities.Add(bound);
            Assert.Empty(host.Validate(bound));
            SendEmailActivity mail = new SendEmailActivity { From = "not an address", To = "ann@mibera.local;bob@", CC = "carl", Subject = "Hi" };
            workflow.Activities.Add(mail);
            // One error each for From, To and CC, in that order. To fails although one of its two
            // addresses is valid, and Subject is set, so no missing-field error appears.
            Assert.Equal(new[] { "Invalid Sender Email address", "To Field Contains Invalid Email address(s).", "Invalid CC Email address" }, host.Validate(mail).Select(e => e.ErrorText));
        }

        [Fact]
        public void DatabaseDesignerListsTheCommandsParametersAndRefreshesOnChange()
        {
            // IF NOT EXISTS and CREATE OR REPLACE let the test run again against the same
            // database. The procedure has three parameters, the last an INOUT refcursor.
            Db.Exec("CREATE SCHEMA IF NOT EXISTS t7pkg; CREATE OR REPLACE PROCEDURE t7pkg.find_orders(p_customer varchar, p_from timestamp, INOUT p_ref_cur refcursor DEFAULT NULL) " +
                    "LANGUAGE plpgsql AS $$ BEGIN OPEN p_ref_cur FOR SELECT p_customer, p_from; END $$");
            // With the connection and a stored-procedure name set, the designer derives one
            // descriptor per parameter; the assertion below expects the names upper case and in
            // declaration order.
            DatabaseActivity activity = new DatabaseActivity { ConnectionString = new ConnectionString("WorkflowDB", DatabaseConfig.WorkflowDBConnectionString), CommandText = "T7PKG.FIND_ORDERS" };
            ActivityDesigner designer = host.CreateDesigner(activity);
            // Names the parameter descriptors the designer added, picked out by their type name
            // and kept in collection order.
            Func<string> added = () => string.Join(" ", host.GetProperties(designer).Cast<PropertyDescriptor>().Where(p => p.GetType().Name == "OracleParameterPropertyDescriptor").Select(p => p.Name));
            Assert.Equal("P_CUSTOMER P_FROM P_REF_CUR", added());
            List<object> refreshed = new List<object>();
            RefreshEventHandler onRefresh = e => refreshed.Add(e.ComponentChanged);
            TypeDescriptor.Refreshed += onRefresh;
            try
            {
                // The grid reads the properties again after each change, as the refresh tells it to.
                host.GetProperties(designer)["CommandText"].SetValue(activity, "T7PKG.NO_SUCH_PROC");
                Assert.Equal("", added());                                   // nothing to derive: no parameters, no error
                host.GetProperties(designer)["CommandType"].SetValue(activity, CommandType.Text);
                // Once CommandType is Text, the parameters come from the @-names in the SQL text,
                // and the descriptor names keep the prefix.
                host.GetProperties(designer)["CommandText"].SetValue(activity, "SELECT * FROM orders WHERE customer = @CUSTOMER AND day > @DAY");
                Assert.Equal("@CUSTOMER @DAY", added());
                host.GetProperties(designer)["CommandText"].SetValue(activity, "SELECT * FROM orders WHERE customer = :CUSTOMER");   // Oracle's binds
                // A colon prefix is kept in the same way.
                Assert.Equal(":CUSTOMER", added());
                Assert.NotNull(host.GetProperties(designer)["DataSet"]);
                host.GetProperties(designer)["ExecuteDataset"].SetValue(activity, false);   // a command that returns no rows has no DataSet
                Assert.Null(host.GetProperties(designer)["DataSet"]);
                // Five refreshes for the five SetValue calls so far (two procedure names,
                // CommandType, two SQL texts, ExecuteDataset); the Name change adds none.
                Assert.Equal(5, refreshed.Count);
                host.GetProperties(designer)["Name"].SetValue(activity, "t7db");
                Assert.Equal(5, refreshed.Count);
                // Every refresh names the activity itself as the changed component.
                Assert.All(refreshed, c => Assert.Same(activity, c));
            }
            finally { TypeDescriptor.Refreshed -= onRefresh; }
        }

        [Fact]
        public void WebServiceDesignerListsTheMethodsAndTheChosenMethodsParameters()
        {
            using (Service service = new Service())
            {
                WebServiceActivity activity = new WebServiceActivity();
                Assert.Null(List(activity, "WebMethods"));                   // no URL yet
                activity.URL = service.Url;
                // The two operations in Service's WSDL; the GetPriceResponse element is not
                // offered as a method.
                Assert.Equal(new[] { "GetPrice", "Ping" }, List(activity, "WebMethods"));

                ActivityDesigner designer = host.CreateDesigner(activity);
                List<object> refreshed = new List<object>();
                RefreshEventHandler onRefresh = e => refreshed.Add(e.ComponentChanged);
                TypeDescriptor.Refreshed += onRefresh;
                try
                {
                    // The lower-case name still selects GetPrice, since its parameters item and
                    // qty appear as descriptors.
                    host.GetProperties(designer)["WebMethods"].SetValue(activity, "getprice");
                    PropertyDescriptorCollection properties = host.GetProperties(designer);
                    Assert.Equal("Method Parameters", properties["item"].Category);
                    Assert.NotNull(properties["qty"]);
                    properties["qty"].SetValue(activity, "3");
                    // The value set through the parameter's descriptor is stored as a string in
                    // ParameterBindings under the parameter's name.
                    Assert.Equal("3", activity.ParameterBindings["qty"].Value);
                    host.GetProperties(designer)["URL"].SetValue(activity, service.Url + "/other");
                    // Refreshes come from the WebMethods and URL changes; setting a parameter
                    // value raises none.
                    Assert.Equal(2, refreshed.Count);
                }
                finally { TypeDescriptor.Refreshed -= onRefresh; }
            }
        }

        [Fact]
        public void ImportPageAndWFLObjectsDesignersShowTheirDynamicProperties()
        {
            ImportPageActivity page = new ImportPageActivity();
            ActivityDesigner designer = host.CreateDesigner(page);
            // Setting FilePath makes the designer read the page and add one descriptor per field.
            host.GetProperties(designer)["FilePath"].SetValue(page, Page);
            PropertyDescriptorCollection properties = host.GetProperties(designer);
            Assert.NotNull(properties["txtTitle"]);
            properties["ddlCityValue"].SetValue(page, "Paris");
            // A fresh GetProperties still returns the value set above, so values of dynamic
            // properties are held on the activity.
            Assert.Equal("Paris", host.GetProperties(designer)["ddlCityValue"].GetValue(page));
            // Switching to a page that cannot be read drops the old page's fields and clears their
            // bindings, including "Paris".
            host.GetProperties(designer)["FilePath"].SetValue(page, Page + ".missing");
            Assert.Null(host.GetProperties(designer)["txtTitle"]);         // the new page has no fields
            Assert.Empty(page.ParameterBindings);

            // is_valid 1 marks the object as valid; RETURNING hands back the new id for the
            // columns insert.
            int obj = Id("INSERT INTO wfl_objects (object_name, is_valid) VALUES ('T7_Invoices', 1) RETURNING id");
            // @p0 appears twice, so both columns belong to the same object; their aliases become
            // the property names.
            Db.Exec("INSERT INTO wfl_object_columns (object_id, column_name, column_alias) VALUES (@p0, 'INV_NO', 'InvoiceNo'), (@p0, 'INV_AMT', 'Amount')", obj);
            WFLObjectsActivity objects = new WFLObjectsActivity();
            designer = host.CreateDesigner(objects);
            host.GetProperties(designer)["ObjectName"].SetValue(objects, "T7_Invoices");
            properties = host.GetProperties(designer);
            properties["Amount"].SetValue(objects, "12.50");
            Assert.Equal("12.50", properties["Amount"].GetValue(objects));
            Assert.NotNull(properties["InvoiceNo"]);
            // An object name with no rows removes the previous object's column properties.
            host.GetProperties(designer)["ObjectName"].SetValue(objects, "T7_Unknown");
            Assert.Null(host.GetProperties(designer)["Amount"]);
        }

        [Fact]
        public void PropertyGridListsComeFromTheDirectory()
        {
            string user = Sample.Employee("T7Ann");
            // Reads back the display name stored for the user name that Sample.Employee returned.
            string name = (string)Db.Scalar("SELECT empname FROM employees WHERE username = @p0", user);
            EmployeeActivity employee = new EmployeeActivity();
            Assert.Contains(name, List(employee, "EmployeeName"));
            Properties(employee)["EmployeeName"].SetValue(employee, name);
            // Setting a listed employee's name fills UserName and an e-mail made of the user name
            // in lower case plus a fixed domain.
            Assert.Equal(new[] { user, user.ToLower() + "@mibera.local" }, new[] { employee.UserName, employee.UserEmail });
            Properties(employee)["EmployeeName"].SetValue(employee, "T7 Typed Name");   // no employee's name: the user stays
            Assert.Equal(new[] { user, user.ToLower() + "@mibera.local" }, new[] { employee.UserName, employee.UserEmail });
            EmployeeActivity.lUserNames.Clear();    // the grid's lists are process-wide: leave none to later workflows
            EmployeeActivity.lEmpNames.Clear();

            int position = Id("INSERT INTO positions (description) VALUES ('T7 Approver') RETURNING id");
            // The AutoAssign converter is called directly with a null context. All three lists use
            // the "id-description" form: a position with id 12 is offered as "12-T7 Approver".
            string[][] lists = { List(new ManagerActivity(), "Position"), new AutoAssignActivity.PositionTypeConverter().GetStandardValues(null).Cast<string>().ToArray(), List(new PositionActivity(), "Position") };
            Assert.All(lists, l => Assert.Contains(position + "-T7 Approver", l));
            Assert.Equal(new[] { true, true, false }, lists.Select(l => l[0] == ""));    // Manager and AutoAssign offer a blank to clear it

            int group = Id("INSERT INTO employee_groups (name) VALUES ('T7 Reviewers') RETURNING id");
            // The name is stored with two trailing spaces; the list shows it trimmed, and setting
            // the trimmed name still finds this row's id.
            int padded = Id("INSERT INTO employee_groups (name) VALUES ('T7 Padded  ') RETURNING id");
            GroupActivity groupActivity = new GroupActivity();
            Assert.Contains("T7 Reviewers", List(groupActivity, "GroupName"));
            groupActivity.GroupName = "T7 Reviewers";
            Assert.Equal(group, groupActivity.GroupID);
            groupActivity.GroupName = "T7 Nobody";                           // not a group: no group's ID
            // A name that matches no group leaves GroupID at 0.
            Assert.Equal(0, groupActivity.GroupID);
            Assert.Contains("T7 Padded", List(groupActivity, "GroupName"));
            groupActivity.GroupName = "T7 Padded";
            Assert.Equal(padded, groupActivity.GroupID);

            int department = Id("INSERT INTO departments (name) VALUES ('T7 Audit') RETURNING id");
            // Departments are offered as "id-name", the same form as positions.
            Assert.Contains(department + "-T7 Audit", List(new DepartmentActivity(), "DepartmentName"));

            int obj = Id("INSERT INTO wfl_objects (object_name, is_valid) VALUES ('T7_Orders', 1) RETURNING id");
            // is_valid 0 keeps this object out of the list.
            Db.Exec("INSERT INTO wfl_objects (object_name, is_valid) VALUES ('T7_Retired', 0)");
            Db.Exec("INSERT INTO wfl_object_columns (object_id, column_name, column_alias) VALUES (@p0, 'ORD_NO', 'OrderNo'), (@p0, 'ORD_AMT', 'Amount')", obj);
            WFLObjectsActivity objects = new WFLObjectsActivity();
            string[] names = List(objects, "ObjectName");
            Assert.Contains("T7_Orders", names);
            Assert.DoesNotContain("T7_Retired", names);
            objects.ObjectName = "T7_Orders";
            // The dynamic properties take the column aliases in insert order, and each value
            // starts as the alias itself; the column names do not appear.
            Assert.Equal(new[] { "OrderNo:OrderNo", "Amount:Amount" }, objects.DynamicProperties.Select(p => p.Name + ":" + p.Value));
        }

        [Fact]
        public void ImportPageReadsFieldsListsAndButtonsFromItsPage()
        {
            ImportPageActivity page = new ImportPageActivity { FilePath = Page };
            // Sorted ordinally so the check does not depend on the order the page's controls are
            // read in. Lists and radio lists each give a Text and a Value property, and other
            // controls give one property each.
            Assert.Equal(new[] { "cblTags", "ddlCityText", "ddlCityValue", "intQty", "rblPriorityText", "rblPriorityValue", "txtTitle" },
                page.DynamicProperties.Select(p => p.Name).OrderBy(n => n, StringComparer.Ordinal));
            // A field's value starts as what the page itself holds.
            Assert.Equal("Laptop", page.DynamicProperties.Single(p => p.Name == "txtTitle").Value);
            Assert.Equal(new[] { "btnReject", "btnSubmit" }, List(page, "ActionButton"));
            // With buttons present and none chosen, ActionButton is btnSubmit.
            Assert.Equal("btnSubmit", page.ActionButton);

            ImportPageActivity missing = new ImportPageActivity();
            missing.ReadFile(Page + ".missing");                             // an unreadable page adds nothing
            Assert.Empty(missing.DynamicProperties);
            Assert.Empty(missing.ActionButtons);
            // Unlike EmployeeActivity's shared lists, the button list belongs to each instance, so
            // the failed read on another activity leaves this one's intact.
            Assert.Equal(new[] { "btnReject", "btnSubmit" }, List(page, "ActionButton"));   // each keeps its own
        }

        [Fact]
        public void ListSerializerWritesAParameterListAsMarkupAndReadsItBack()
        {
            ImportPageActivity page = new ImportPageActivity { Name = "t7page" };
            page.DynamicProperties.AddRange(new[] { new Parameter { Name = "amount", Type = ParameterType.Integer }, new Parameter { Name = "due", Type = ParameterType.DateTime }, new Parameter { Name = "note", Type = ParameterType.String } });
            string markup = host.WriteMarkup(page);
            // The list is written as one attribute of comma-separated name:Type pairs, in list
            // order.
            Assert.Contains("DynamicProperties=\"amount:Integer,due:DateTime,note:String\"", markup);
            ImportPageActivity read = (ImportPageActivity)host.ReadMarkup(markup);
            Assert.Equal("t7page", read.Name);
            Assert.Equal(new[] { "amount:Integer", "due:DateTime", "note:String" }, read.DynamicProperties.Select(p => p.Name + ":" + p.Type));
            // An item with a second colon cannot be read back, and ReadMarkup throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => host.ReadMarkup(markup.Replace("note:String", "note:a:String")));
        }

        /// <summary>The property grid's context: the activity whose property is edited, and the editor service it offers.</summary>
        internal sealed class Grid : ITypeDescriptorContext
        {
            /// <summary>
            /// Without a provider, GetService returns null for every service type.
            /// </summary>
            readonly IServiceProvider services;
            public Grid(object instance, PropertyDescriptor property = null, IServiceProvider services = null) { Instance = instance; PropertyDescriptor = property; this.services = services; }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            /// <summary>
            /// No container, and the change notifications accept every change without doing
            /// anything.
            /// </summary>
            public IContainer Container { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return services == null ? null : services.GetService(serviceType); }
        }

        /// <summary>A web service on a loopback port that answers every request with its WSDL (GetPrice(item, qty) and Ping()).</summary>
        internal sealed class Service : IDisposable
        {
            /// <summary>
            /// Only the types section: GetPrice with a string item and an int qty, its
            /// GetPriceResponse, and Ping with no parameters.
            /// </summary>
            const string Wsdl = "<wsdl:definitions xmlns:wsdl='http://schemas.xmlsoap.org/wsdl/' xmlns:s='http://www.w3.org/2001/XMLSchema'><wsdl:types><s:schema>" +
                "<s:element name='GetPrice'><s:complexType><s:sequence><s:element name='item' type='s:string'/><s:element name='qty' type='s:int'/></s:sequence></s:complexType></s:element>" +
                "<s:element name='GetPriceResponse'><s:complexType><s:sequence><s:element name='GetPriceResult' type='s:decimal'/></s:sequence></s:complexType></s:element>" +
                "<s:element name='Ping'><s:complexType/></s:element></s:schema></wsdl:types></wsdl:definitions>";
            /// <summary>
            /// The port is picked when the Service is built, so Url is known before the listener
            /// starts.
            /// </summary>
            public readonly string Url = "http://127.0.0.1:" + Loopback.FreePort() + "/Service.asmx";
            readonly Loopback listener;

            public Service()
            {
                // The listener's prefix is Url without its file name, and the handler ignores
                // request and body and always returns the WSDL, so Url plus "/other" gets the same
                // answer.
                listener = new Loopback(Url.Replace("Service.asmx", ""), (request, body) => Wsdl);
            }

            /// <summary>
            /// Stops the listener; the tests create Service inside a using block so the port is
            /// released.
            /// </summary>
            public void Dispose() { listener.Dispose(); }
        }
    }
}
