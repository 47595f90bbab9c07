/*
 * Integration tests that seed rows through Db and then check the employee, position, group,
 * absence, resignation, transaction, delay-queue, notification and data-dictionary reads and
 * writes against them. Each test gives its rows a prefix of its own (t4l_, t4g_, t4a_, t4r_, t4h_
 * and so on) or a fresh GUID, so its assertions pick out its own data from shared tables. The HR
 * switches are set by writing the settings file through a disposable SettingsCopy held in a using
 * block. AbsentEmployeesFromHR is set through Configuration.Change and restored in finally. The
 * class is in the Settings collection, so xUnit does not run it in parallel with other classes in
 * that collection.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Component.BLL_COLLECTION;
using Component.DAl;
using MIBERA.Workflow.Activities;
using MIBERA.Workflow.Activities.Workflow.Utility;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.Data;
using MIBERA.Workflow.WorkflowDocument;
using Xunit;

namespace MIBERA.Tests
{
    [Collection("Settings")]
    public class EmployeeDataTests
    {
        // HRIntegrated and HRStructure re-read the settings file on every get (Configuration.Change does not
        // reach them), so they are switched in the file; AbsentEmployeesFromHR is cached and switched by Change.
        static SettingsCopy Hr(bool integrated, bool structure)
        {
            // The lambda gets the settings XML and sets both switch elements under MiberaWebsite
            // to the literal text "true" or "false"; if either element were absent,
            // SelectSingleNode would return null and the assignment would throw.
            return new SettingsCopy(d =>
            {
                d.SelectSingleNode("//MiberaWebsite/HRIntegrated").InnerText = integrated ? "true" : "false";
                d.SelectSingleNode("//MiberaWebsite/HRStructure").InnerText = structure ? "true" : "false";
            });
        }

        /// <summary>
        /// Runs a scalar statement, mostly an INSERT ... RETURNING id, and converts whatever
        /// numeric type Db.Scalar returns to an int.
        /// </summary>
        static int Id(string sql, params object[] args) { return Convert.ToInt32(Db.Scalar(sql, args)); }

        /// <summary>
        /// Both subselects read the table before the insert, so the new id is max+1 (1 on an empty
        /// table) and hrs_emp_id is always id + 50000. For example, with max id 9 the row gets id
        /// 10 and hrs_emp_id 50010. The email is the username with a fixed domain appended,
        /// csr_grp_id is always '1,2', and the new id is returned.
        /// </summary>
        static int Emp(string user, string name, int? position = null, string manager = null, int status = 1)
        {
            return Id("INSERT INTO employees (id, hrs_emp_id, username, empname, email, position_id, manager_username, status, csr_grp_id) " +
                      "VALUES ((SELECT coalesce(max(id), 0) + 1 FROM employees), (SELECT coalesce(max(id), 0) + 50001 FROM employees), " +
                      "@p0, @p1, @p0 || '@mibera.local', @p2, @p3, @p4, '1,2') RETURNING id", user, name, position, manager, status);
        }

        static void Absence(string user, double fromDays, double toDays, string replacement)
        {
            // fromDays and toDays are day offsets added to DateTime.Now, so (-1, 1) spans
            // yesterday to tomorrow and (10, 12) lies wholly in the future. The replacement may be
            // null.
            Db.Exec("INSERT INTO employee_absences (username, from_date, to_date, replacement_username) VALUES (@p0, @p1, @p2, @p3)",
                user, DateTime.Now.AddDays(fromDays), DateTime.Now.AddDays(toDays), replacement);
        }

        // EmployeeUtility is internal and its public callers are whole activities: called by reflection.
        static string Check(params object[] args)
        {
            // The overload is chosen by the runtime types of the arguments: one string selects the
            // single-argument CheckEmployeeIsAbsent, and a string with a boxed int selects the one
            // taking a number. A null target in Invoke means the method is static.
            return (string)typeof(NotificationQueue).Assembly.GetType("MIBERA.Workflow.Activities.Workflow.Utility.EmployeeUtility")
                .GetMethod("CheckEmployeeIsAbsent", args.Select(a => a.GetType()).ToArray()).Invoke(null, args);
        }

        static string[] Column(DataTable table, string column)
        {
            // Sorting ordinally puts upper-case names before lower-case ones ('T4G_ANN' before
            // 't4g_ghost'), so the assertions do not depend on the order in which the database
            // returns rows.
            return table.Rows.Cast<DataRow>().Select(r => r[column].ToString()).OrderBy(s => s, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void EmployeeListsFollowTheHRSwitches()
        {
            // Two positions and a chain staff -> mid -> boss. The managers are written as
            // "T4L_BOSS" and "t4l_mid", so the lookups meet stored case that differs from the
            // username rows.
            int director = Id("INSERT INTO positions (description) VALUES ('T4 Director') RETURNING id");
            int clerk = Id("INSERT INTO positions (description) VALUES ('T4 Clerk') RETURNING id");
            Emp("t4l_boss", "T4 Boss", director);
            Emp("t4l_mid", "T4 Mid", clerk, "T4L_BOSS");
            int staff = Emp("t4l_staff", "T4 Staff", clerk, "t4l_mid");
            // Three HR cases: both switches off, HRIntegrated alone, and both on; HRStructure
            // alone is not tried here.
            foreach (bool[] hr in new[] { new[] { false, false }, new[] { true, false }, new[] { true, true } })
                using (Hr(hr[0], hr[1]))
                {
                    EMP_COLLECTION all = new EMP_COLLECTION();
                    all.EMP_NAME();
                    Component.BLL.User user = all.Single(u => u.UserName == "t4l_staff");
                    // User.ID is expected to be hrs_emp_id when HRIntegrated is on (staff + 50000,
                    // as Emp assigns it) and -1 otherwise, while the name and email are the same
                    // in every case.
                    Assert.Equal(new object[] { "T4 Staff", "t4l_staff@mibera.local", hr[0] ? staff + 50000 : -1 }, new object[] { user.Name, user.Email, user.ID });

                    EMP_COLLECTION clerks = new EMP_COLLECTION();
                    clerks.EMP_POS(clerk);
                    Assert.Equal(new[] { "t4l_mid", "t4l_staff" }, clerks.Select(u => u.UserName));
                    clerks.EMP_POS(-4);                           // nobody holds it: the list stays
                    Assert.Equal(2, clerks.Count);

                    EMP_COLLECTION manager = new EMP_COLLECTION();
                    // With no position given, the direct manager is expected; the username is
                    // passed in upper case, so the match must ignore case.
                    manager.EMP_MNGR("T4L_STAFF", null);
                    Assert.Equal("t4l_mid", manager.Single().UserName);
                    // With the director position given, the expected answer is t4l_boss, the
                    // manager further up the chain who holds it, not the direct manager t4l_mid.
                    manager.EMP_MNGR("t4l_staff", director);
                    Assert.Equal("t4l_boss", manager.Single().UserName);
                }
        }

        [Fact]
        public void EmptyReadsAndFailedStatementsGiveTheirConnectionsBack()
        {
            DBTables tables = new DBTables();
            // Each round does one read that finds nothing and one statement that fails. If either
            // path kept its connection, the loop would run out of connections before it ended.
            for (int i = 0; i < 120; i++)                     // more than the pool and the server hold
            {
                new EMP_COLLECTION().EMP_POS(-4);             // nobody holds it: no rows
                // Update on a table that does not exist must throw, and the next rounds show the
                // connection was still given back.
                Assert.ThrowsAny<Exception>(() => tables.Update("UPDATE t4_no_such_table SET x = 1"));
            }
        }

        [Fact]
        public void PositionDepartmentAndGroupListsAreRead()
        {
            int position = Id("INSERT INTO positions (description) VALUES ('T4 Auditor') RETURNING id");
            int department = Id("INSERT INTO departments (name) VALUES ('T4 Audit') RETURNING id");
            int group = Id("INSERT INTO employee_groups (name) VALUES ('T4 Reviewers') RETURNING id");
            int empty = Id("INSERT INTO employee_groups (name) VALUES ('T4 Nobody') RETURNING id");
            Emp("t4g_ann", "T4 Ann");
            // group_users rows hold usernames as text: 'T4G_ANN' matches employee t4g_ann only
            // when case is ignored, and 't4g_ghost' has no employee row at all.
            Db.Exec("INSERT INTO group_users (group_id, username) VALUES (@p0, 'T4G_ANN'), (@p0, 't4g_ghost')", group);

            // The position list must give the same description with HRStructure off and on.
            foreach (bool structure in new[] { false, true })
                using (Hr(false, structure))
                {
                    POSITION_COLLECTION positions = new POSITION_COLLECTION();
                    positions.POSITION();
                    Assert.Equal("T4 Auditor", positions.Single(p => p.ID == position).POSITION);
                }
            DEPARTMENT_COLLECTION departments = new DEPARTMENT_COLLECTION();
            departments.DEPARTMENT();
            Assert.Equal("T4 Audit", departments.Single(d => d.ID == department).Department);

            CORE_GROUP_COLLECTION groups = new CORE_GROUP_COLLECTION();
            groups.GetCoreGruops();
            Assert.Equal("T4 Reviewers", groups.Single(g => g.ID == group).Name);
            // dtGetAllGroups also lists the group that has no members; the row is found with
            // DataTable.Select on the ID column.
            Assert.Equal("T4 Nobody", groups.dtGetAllGroups().Select("ID = " + empty).Single()["NAME"]);
            // The member table keeps usernames as stored, the ghost included, and fills EMPNAME
            // from the employee whose username matches when case is ignored.
            DataTable members = groups.dtGetGroup_users(group);
            Assert.Equal(new[] { "T4G_ANN", "t4g_ghost" }, Column(members, "USERNAME"));
            Assert.Equal("T4 Ann", members.Select("USERNAME = 'T4G_ANN'").Single()["EMPNAME"]);
            Assert.Equal(new[] { "T4G_ANN", "t4g_ghost" }, Column(groups.GetGroupUsers(group), "USERNAME"));
            Assert.Equal(new[] { "t4g_ann" }, Column(groups.GetGroupUsers(group, 0), "USERNAME"));   // HR-integrated: employees only
            // Passing 1 keeps every member as stored, just like the overload without the number.
            Assert.Equal(new[] { "T4G_ANN", "t4g_ghost" }, Column(groups.GetGroupUsers(group, 1), "USERNAME"));
            // A group with no members gives an empty table, not null.
            Assert.Empty(groups.GetGroupUsers(empty).Rows);
        }

        [Fact]
        public void AbsentEmployeesArePassedToAPresentReplacement()
        {
            // t4a_away has a present cover; t4a_gone's replacement t4a_busy is absent too and has
            // no replacement; t4a_here is absent only ten to twelve days from now.
            foreach (string user in new[] { "t4a_away", "t4a_cover", "t4a_gone", "t4a_busy", "t4a_here" })
                Emp(user, user.ToUpper());
            Absence("t4a_away", -1, 1, "t4a_cover");
            Absence("T4A_GONE", -1, 1, "t4a_busy");
            Absence("t4a_busy", -1, 1, null);
            Absence("t4a_here", 10, 12, "t4a_cover");
            // The cached value is saved first so that finally can put it back after each case,
            // pass or fail.
            string before = WebsiteConfig.AbsentEmployeesFromHR ? "true" : "false";
            // Each pair is (AbsentEmployeesFromHR, HRIntegrated): (false,false), (true,false),
            // (true,true).
            foreach (bool[] c in new[] { new[] { false, false }, new[] { true, false }, new[] { true, true } })
                try
                {
                    MIBERA.Workflow.Configuration.Configuration.Change("MiberaWebsite", "AbsentEmployeesFromHR", c[0] ? "true" : "false");
                    using (Hr(c[1], false))
                    {
                        DAL dal = new DAL();
                        // The absence row is stored as t4a_away, so the lookup ignores username
                        // case.
                        Assert.True(dal.bIsEmployeeAbsent(DateTime.Now, "T4A_AWAY"));
                        Assert.False(dal.bIsEmployeeAbsent(DateTime.Now, "t4a_here"));
                        // Eleven days ahead t4a_here falls inside its absence window, but it is
                        // found absent only when AbsentEmployeesFromHR is on.
                        Assert.Equal(c[0], dal.bIsEmployeeAbsent(DateTime.Now.AddDays(11), "t4a_here"));   // only the HR check takes a date
                        Assert.Equal("t4a_cover", dal.sGetReplacementEmp("T4A_AWAY", DateTime.Now));
                        Assert.Equal("t4a_cover", dal.sGetReplacementEmp("t4a_here", DateTime.Now.AddDays(11)));
                        // Outside any absence window the replacement is the empty string, not
                        // null.
                        Assert.Equal("", dal.sGetReplacementEmp("t4a_here", DateTime.Now));
                        // An absent user maps to the cover. t4a_gone keeps its own name because
                        // its replacement is absent too, and t4a_here, not absent now, keeps its
                        // own name.
                        Assert.Equal(new[] { "t4a_cover", "t4a_gone", "t4a_here" }, new[] { "t4a_away", "t4a_gone", "t4a_here" }.Select(u => Check(u)));
                        // The overload that also takes a number gives the same three results for
                        // these users.
                        Assert.Equal(new[] { "t4a_cover", "t4a_gone", "t4a_here" }, new[] { "t4a_away", "t4a_gone", "t4a_here" }.Select(u => Check(u, 7)));
                    }
                }
                finally
                {
                    MIBERA.Workflow.Configuration.Configuration.Change("MiberaWebsite", "AbsentEmployeesFromHR", before);
                }
        }

        [Fact]
        public void ResignationManagerTableAndEmployeeInfoAreLookedUp()
        {
            // Only t4r_quit gets a status other than 1, and only it is expected to count as
            // resigned. Its two replacement rows differ in username case and in document_id (NULL
            // versus 77).
            int boss = Emp("t4r_boss", "T4 Boss");
            Emp("t4r_quit", "T4 Quit", null, "t4r_boss", 3);
            Emp("T4r_Stay", "T4 Stay", null, "T4R_BOSS");
            Db.Exec("INSERT INTO resigned_replacements (username, replacement_username, document_id) VALUES ('t4r_quit', 't4r_any', NULL), ('T4R_QUIT', 't4r_doc', 77)");
            Db.Exec("INSERT INTO employee_managers (username, manager_username) VALUES ('t4r_stay', 't4r_boss')");
            DAL dal = new DAL();
            // The resignation check and the employee info must come out the same under each of
            // these three HR settings.
            foreach (bool[] hr in new[] { new[] { true, false }, new[] { false, true }, new[] { false, false } })
                using (Hr(hr[0], hr[1]))
                {
                    Assert.True(dal.bIsEmployeeResigned("T4R_QUIT"));
                    Assert.False(dal.bIsEmployeeResigned("t4r_stay"));
                    Assert.False(dal.bIsEmployeeResigned("t4r_nobody"));
                    // The info lookup ignores case and returns the stored spelling T4r_Stay in
                    // both UserName and Email, along with the csr_grp_id text.
                    DataTable info = dal.GetEmployeeInfo("t4R_sTAY");
                    Assert.Equal(new object[] { "T4r_Stay@mibera.local", "T4 Stay", "T4r_Stay", "1,2" },
                        new[] { "Email", "Name", "UserName", "CSR_GRP_ID" }.Select(col => info.Rows.Cast<DataRow>().Single()[col]));
                }
            // The row tied to document 77 wins for that document; for any other document the row
            // with a NULL document_id is used, and a user with no row comes back as the username
            // passed in.
            Assert.Equal("t4r_doc", dal.GetResignedReplacement("t4r_quit", 77));
            Assert.Equal("t4r_any", dal.GetResignedReplacement("t4r_quit", 5));
            Assert.Equal("t4r_stay", dal.GetResignedReplacement("t4r_stay", 5));
            // With HRIntegrated on, a resigned user is passed to the resignation replacement
            // chosen by document number.
            using (Hr(true, false))
                Assert.Equal(new[] { "t4r_doc", "t4r_any" }, new[] { Check("t4r_quit", 77), Check("t4r_quit", 5) });
            Assert.Equal("t4r_quit", Check("t4r_quit", 77));                          // resignation counts only when HR-integrated
            // The manager-table lookup ignores case and gives the empty string for an unknown
            // user.
            Assert.Equal("t4r_boss", dal.GetManagerFromTable("T4R_STAY"));
            Assert.Equal("", dal.GetManagerFromTable("t4r_nobody"));
            // Subordinates are found by the manager's id, while their rows name the manager in
            // either case. The resigned t4r_quit is still listed.
            Assert.Equal(new[] { "T4r_Stay", "t4r_quit" }, Column(dal.GetSubordinates(boss), "USERNAME"));
            // An id that no employee has gives an empty table.
            Assert.Empty(dal.GetSubordinates(-1).Rows);
        }

        [Fact]
        public void TransactionsAndDelaysAreWritten()
        {
            // A fresh GUID as the workflow instance id keeps this test's transaction and delay
            // rows apart from others.
            string wf = Guid.NewGuid().ToString();
            DAL dal = new DAL();
            dal.AddTransaction(wf, "", "t4t_user", DocumentStatus.Assign, "see attached", "a.pdf");
            DataTable rows = Db.Table("SELECT id, user_name, status, comments, attachments FROM wfl_transactions WHERE wfl_instance_id = @p0", wf);
            // Skip(1) drops the generated id. DocumentStatus.Assign is expected to be stored as
            // the integer 3.
            Assert.Equal(new object[] { "t4t_user", 3, "see attached", "a.pdf" }, rows.Rows.Cast<DataRow>().Single().ItemArray.Skip(1));
            dal.DeleteWFLTransaction(Convert.ToInt32(rows.Rows[0]["id"]));
            // Deleting an id that does not exist must not throw.
            dal.DeleteWFLTransaction(-1);
            Assert.Equal(0L, Db.Scalar("SELECT count(*) FROM wfl_transactions WHERE wfl_instance_id = @p0", wf));

            // 90.4 minutes is stored as 90, and due_date minus created_date rounds to 5400 seconds
            // (90 × 60), not 5424, so the fraction is dropped before the due date is worked out.
            dal.InsertDelayQueue(wf, "Manager1", 90.4, "t4t_user", 12);
            DataTable delay = Db.Table("SELECT activity_name, delay_duration_minutes, username, document_id, " +
                                       "round(extract(epoch FROM due_date - created_date))::integer AS secs FROM wfl_delay_queue WHERE wfl_instance_id = @p0", wf);
            Assert.Equal(new object[] { "Manager1", 90, "t4t_user", 12, 5400 }, delay.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ActivityHistoryAndTheApproverBeforeADatabaseStepAreRead()
        {
            Emp("t4h_first", "T4 First");
            Emp("t4h_third", "T4 Third");
            Document doc = new Document { Title = "T4 history", Description = "history", Depositor = "t4h_first" };
            // CreateDocumentRecord gives doc its ID. Approve1 is then written before Listen2, so
            // Listen2 is the latest activity.
            OracleDocumentDataAccess.CreateDocumentRecord(doc);
            Guid wf = Guid.NewGuid();
            OracleDocumentDataAccess.InsertDocumentWorkflow(doc, wf, "t4h_first", "Approve1", 0, false);
            OracleDocumentDataAccess.InsertDocumentWorkflow(doc, wf, "t4h_second", "Listen2", 0, false);

            DAL dal = new DAL();
            Assert.Equal("Listen2", dal.dtGetCurrentActivity(wf.ToString()).Rows[0]["QUALIFIED_NAME"]);
            // The activity after Approve1's EVENT_ORDER is Listen2; an order 1000 past it finds no
            // activity.
            object order = dal.dtGetUserActivity(wf.ToString(), "Approve1").Rows[0]["EVENT_ORDER"];
            Assert.Equal("Listen2", dal.dtGetNextExecutingActivity(wf.ToString(), Convert.ToInt32(order)).Rows[0]["QUALIFIED_NAME"]);
            Assert.Empty(dal.dtGetNextExecutingActivity(wf.ToString(), Convert.ToInt32(order) + 1000).Rows);
            // An unknown workflow id gives an empty table, not an error.
            Assert.Empty(dal.dtGetCurrentActivity(Guid.NewGuid().ToString()).Rows);

            // After Approve3 by t4h_third, the last approver before Database4 is t4h_third, with
            // the email taken from the employees row.
            OracleDocumentDataAccess.InsertDocumentWorkflow(doc, wf, "t4h_third", "Approve3", 0, false);
            DataTable approver = dal.GetLastApprovaluserBeforeDBActivity(wf.ToString(), "Database4");
            Assert.Equal(new object[] { "t4h_third", "t4h_third@mibera.local" }, new[] { approver.Rows[0]["USERNAME"], approver.Rows[0]["COMPANY_EMAIL"] });
            // A workflow with no history gives an empty table.
            Assert.Empty(dal.GetLastApprovaluserBeforeDBActivity(Guid.NewGuid().ToString(), "Database4").Rows);
        }

        [Fact]
        public void TheMailQueueIsWrittenAndReadBack()
        {
            string wf = Guid.NewGuid().ToString();
            NotificationQueue queue = new NotificationQueue();
            // The notification carries document id -31 and an image path. AcceptChanges writes it
            // to the database so that pending can find it.
            queue.Enqueue("wf@mibera.local", "t4n@mibera.local", "T4 & subject", "<p>{0} Dear T4</p>", "img.png", wf, "Approve1", -31, "t4n_user", NotificationBodyTemplate.ActionOrNotifiedTemplate);
            queue.AcceptChanges();
            string id = queue.Single().ID;
            // pending loads notifications into a new DataSet with the Load call and finds this
            // test's row by ID in the Notification table. It returns null when there is no such
            // table or no such row.
            Func<DataRow> pending = () => { DataSet ds = new DataSet(); ds.Load(); return ds.Tables.Count == 0 ? null : ds.Tables["Notification"].Select("ID = '" + id + "'").SingleOrDefault(); };
            DataRow row = pending();
            // ActionOrNotifiedTemplate is expected as BodyTemplate 1 and a new row as IS_SEND 0.
            // The image path is not among the columns checked.
            Assert.Equal(new object[] { "wf@mibera.local", "t4n@mibera.local", "T4 & subject", "<p>{0} Dear T4</p>", wf, -31, "t4n_user", 1, 0 },
                new[] { "From", "To", "Subject", "Body", "WorkflowID", "DocumentID", "UserName", "BodyTemplate", "IS_SEND" }.Select(c => row[c]));

            // Dequeuing an ID that is not queued changes nothing: the row can still be loaded.
            queue.Dequeue("no-such-id");
            queue.AcceptChanges();
            Assert.NotNull(pending());
            // Dequeue with AcceptChanges keeps the row and sets is_send to 1, and the row then
            // drops out of what pending loads.
            queue.Dequeue(id);
            queue.AcceptChanges();
            Assert.Null(pending());
            Assert.Equal(1, Db.Scalar("SELECT is_send FROM notifications WHERE id = @p0", id));

            NotificationQueue waiting = new NotificationQueue();
            waiting.Enqueue("wf@mibera.local", "t4n@mibera.local", "T4 later", "<p>{0}</p>", "", wf, "Approve2", -31, "t4n_user", NotificationBodyTemplate.SendBack);
            // AcceptChanges(true) stores the row with is_waiting 1 and is_send 0, and such a row
            // is not among those pending loads.
            waiting.AcceptChanges(true);
            id = waiting.Single().ID;
            Assert.Null(pending());
            Assert.Equal(new object[] { 1, 0, "T4 later" }, Db.Table("SELECT is_waiting, is_send, subject FROM notifications WHERE id = @p0", id).Rows[0].ItemArray);
        }

        [Fact]
        public void WorkflowObjectsAreListedWithTheirColumns()
        {
            // Two objects differ only in IS_VALID, and both are listed. The columns belong to
            // T4_Orders only.
            int obj = Id("INSERT INTO wfl_objects (object_name, is_valid) VALUES ('T4_Orders', 1) RETURNING id");
            Db.Exec("INSERT INTO wfl_objects (object_name, is_valid) VALUES ('T4_Retired', 0)");
            Db.Exec("INSERT INTO wfl_object_columns (object_id, column_name, column_alias) VALUES (@p0, 'ORD_NO', 'Order No'), (@p0, 'ORD_AMT', 'Amount')", obj);
            DAL dal = new DAL();
            DataTable all = dal.WFLObjectsLoadAll();
            Assert.True(Convert.ToBoolean(all.Select("OBJECT_NAME = 'T4_Orders'").Single()["IS_VALID"]));
            Assert.False(Convert.ToBoolean(all.Select("OBJECT_NAME = 'T4_Retired'").Single()["IS_VALID"]));
            // LoadByName ignores name case and returns the aliases in the order inserted; an
            // unknown name gives an empty table.
            Assert.Equal(new[] { "Order No", "Amount" }, dal.LoadByName("t4_orders").Rows.Cast<DataRow>().Select(r => r["COLUMN_ALIAS"]));
            Assert.Empty(dal.LoadByName("T4_Missing").Rows);
        }

        /// <summary>
        /// Bare ITypeDescriptorContext for calling the designer converters outside a designer: only
        /// Instance carries data, the other members return null or do nothing, and
        /// OnComponentChanging always returns true.
        /// </summary>
        sealed class Context : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void DesignerListsReadTheDataDictionary()
        {
            DBTables tables = new DBTables();
            // DBTables.Update also runs DDL, and IF NOT EXISTS lets reruns pass.
            tables.Update("CREATE SCHEMA IF NOT EXISTS erp");
            tables.Update("CREATE TABLE IF NOT EXISTS erp.t4_items (item_no integer, item_name varchar(50))");
            tables.Update("CREATE TABLE IF NOT EXISTS public.t4_elsewhere (item_no integer)");
            // GetTables lists SCHEMA.TABLE.COLUMN entries in upper case. Of the T4_ tables only
            // the one in erp appears, with one entry per column.
            Assert.Equal(new[] { "ERP.T4_ITEMS.ITEM_NAME", "ERP.T4_ITEMS.ITEM_NO" }, tables.GetTables().Where(t => t.Contains("T4_")).OrderBy(t => t));

            // The converters read their list through the activity in context.Instance, here one
            // connected to the workflow database.
            DatabaseActivity activity = new DatabaseActivity { ConnectionString = new ConnectionString("WorkflowDB", DatabaseConfig.WorkflowDBConnectionString) };
            Context context = new Context { Instance = activity };
            var procedures = new CommandTextConverter().GetStandardValues(context).Cast<string>().ToList();
            // Procedures are listed as PACKAGE.NAME, or as a bare NAME for one outside a package.
            Assert.Contains("PKG_EMPLOYEES.SELECT_EMPLOYEE", procedures);
            Assert.Contains("GET_CURRENT_ACTIVITY", procedures);                        // a procedure outside a package
            var names = new SourceTableConverter().GetStandardValues(context).Cast<string>().ToList();
            // Table names are listed without a schema, and the public schema's table is left out.
            Assert.Contains("T4_ITEMS", names);
            Assert.DoesNotContain("T4_ELSEWHERE", names);

            activity.CommandType = CommandType.Text;                                     // no procedure list for SQL text
            Assert.Null(new CommandTextConverter().GetStandardValues(context));
            // A new DatabaseActivity with no connection set also gets null from
            // SourceTableConverter.
            Assert.Null(new SourceTableConverter().GetStandardValues(new Context { Instance = new DatabaseActivity() }));
        }
    }
}
