/*
 * Runs the document data access layer and the database error log against the workflow database.
 * Each test makes its own employees, forms and documents, with names that carry a random suffix,
 * then calls the static data access methods and checks what they read back. Helpers insert
 * employee and form rows with a computed next key, create a document record, and read a document's
 * latest task row id. The tests follow the workflow's order of calls: create a document, set its
 * status, write task rows per activity, then query, mark or delete them.
 */
using System;
using System.Data;
using System.Linq;
using MIBERA.Workflow.Configuration;
using MIBERA.Workflow.DocumentBase;
using MIBERA.Workflow.WorkflowDocument;
using Xunit;
using ODA = MIBERA.Workflow.WorkflowDocument.OracleDocumentDataAccess;

namespace MIBERA.Tests
{
    /// <summary>The document data access and the database log against the workflow database.</summary>
    public class DocumentDataAccessTests
    {
        /// <summary>
        /// Passed as a from or to date, this value acts as no bound: lists filtered with it on both
        /// sides still return every matching document.
        /// </summary>
        static readonly DateTime NoDate = new DateTime(1900, 1, 1);

        /// <summary>
        /// Takes the first 10 hex digits of a new GUID in upper case. Appending them to every name
        /// keeps rows from earlier runs and other tests out of the name filters.
        /// </summary>
        static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 10).ToUpper(); }

        /// <summary>
        /// Returns the username (prefix plus suffix), which later calls use as the depositor or the
        /// task user. The display name is "Name " plus that username, and the filters and the
        /// Initiator field match against it.
        /// </summary>
        static string Employee(string prefix, string u, int department = 0, string groups = null)
        {
            // The key is max(id)+1 over the table, and coalesce turns an empty table into 0 so the
            // first row gets 1. groups is stored as given, for example "4, 2", and the lookups
            // split it later.
            Db.Exec("INSERT INTO employees (id, username, empname, email, department_id, csr_grp_id) " +
                    "SELECT coalesce(max(id), 0) + 1, @p0, @p1, @p2, @p3, @p4 FROM employees",
                    prefix + u, "Name " + prefix + u, prefix + u + "@mibera.local", department, groups);
            return prefix + u;
        }

        /// <summary>
        /// Returns the new form_code. A null menu leaves the form outside any menu, and image fills
        /// processimg.
        /// </summary>
        static int Form(string name, string html = null, int? menu = null, int image = 0)
        {
            // RETURNING hands back the computed code, so the caller gets it without a second
            // query.
            return (int)Db.Scalar("INSERT INTO wfl_forms (form_code, form_name, form_html, menu_id, processimg) " +
                                  "SELECT coalesce(max(form_code), 0) + 1, @p0, @p1, @p2, @p3 FROM wfl_forms RETURNING form_code", name, html, menu, image);
        }

        static Document NewDocument(string title, string depositor)
        {
            // WorkflowObjectId is not set here, and it reads back as -1 with status Open, so the
            // record takes those defaults.
            Document doc = new Document { Title = title, Depositor = depositor, Description = "Desc " + title, Note = "Note " + title, WorkflowObjectValue = "v" };
            // Fills in doc.ID on the same object, which later calls reuse to address the record.
            ODA.CreateDocumentRecord(doc);
            return doc;
        }

        static int LastTask(int documentId)
        {
            int id = 0;
            // The id comes back through the ref argument. The callers read 0 when the document has
            // no task row, both before any workflow and after deletion.
            ODA.GER_Wfl_DOC_ID_BY_DOC_ID(documentId, ref id);
            return id;
        }

        /// <summary>
        /// Runs a document record through its whole life: create, read, put into a workflow, look
        /// up, and delete along with its task rows.
        /// </summary>
        [Fact]
        public void DocumentRecordsAreCreatedFoundUpdatedAndDeleted()
        {
            string u = Unique(), initiator = Employee("INIT", u);
            Document doc = NewDocument("Leave" + u, initiator);
            Assert.True(doc.ID > 0);
            Document read = ODA.GetDocumentByID(doc.ID);
            // Initiator holds the depositor's display name, not the username, so the read joins
            // the employee row.
            Assert.Equal(new object[] { "Leave" + u, initiator, "Desc Leave" + u, "Note Leave" + u, "v", -1, Status.Open, "Name INIT" + u },
                         new object[] { read.Title, read.Depositor, read.Description, read.Note, read.WorkflowObjectValue, read.WorkflowObjectId, read.Status, read.Initiator });
            Assert.Equal(ReadStatus.All, read.ReadStatus);   // no task row yet: READFLAG null
            Assert.Null(read.WFL_DOC_ID);
            // An unknown id gives null here, while the workflow lookup below gives a document with
            // ID -1.
            Assert.Null(ODA.GetDocumentByID(-5));
            Assert.Equal(0, LastTask(doc.ID));

            Guid wf = Guid.NewGuid();
            doc.Status = Status.InWorkflow;
            ODA.UpdateDocumentRecord(doc);
            Assert.Equal(Status.InWorkflow, doc.Status);
            // The fifth argument becomes the task's read flag: 1 reads back as ReadStatus.Read,
            // and 0 counts as unread in the filters. The sixth argument becomes AllowFormEdit.
            ODA.InsertDocumentWorkflow(doc, wf, initiator, "Initiator1", 1, true);
            // Both overloads, by Guid and by string, find the same task. WFL_DOC_ID is the id of
            // the latest task row.
            foreach (Document byWf in new[] { ODA.GetDocument(wf), ODA.GetDocument(wf.ToString()) })
            {
                Assert.Equal(new object[] { doc.ID, Status.InWorkflow, wf.ToString(), "Initiator1", ReadStatus.Read, true, initiator, LastTask(doc.ID) },
                             new object[] { byWf.ID, byWf.Status, byWf.WorkflowId, byWf.ActivityName, byWf.ReadStatus, byWf.AllowFormEdit, byWf.user_name, byWf.WFL_DOC_ID });
            }
            Assert.Equal(-1, ODA.GetDocument(Guid.NewGuid()).ID);
            Assert.Equal(initiator, ODA.GetDocumentInitiator(doc.ID));
            // Still 1 after a second task row for another user, so the count reflects the
            // initiator's row, not the number of rows.
            Assert.Equal(1, ODA.nGetWorkflowInitiator(doc.ID));
            ODA.InsertDocumentWorkflow(doc, wf, Employee("MGR", u), "Manager1", 0, false);
            Assert.Equal(1, ODA.nGetWorkflowInitiator(doc.ID));

            // The ref values start as "x" and -1 to show that the method overwrites them with ""
            // and 0 when ref_no and archive_id are unset.
            string refNo = "x"; int archiveId = -1;
            ODA.GetRefNoArchiveID(doc.ID, ref refNo, ref archiveId);
            Assert.Equal("", refNo); Assert.Equal(0, archiveId);
            Db.Exec("UPDATE wfl_documents SET ref_no = @p0, archive_id = 77 WHERE document_id = @p1", "REF/" + u, doc.ID);
            ODA.GetRefNoArchiveID(doc.ID, ref refNo, ref archiveId);
            Assert.Equal("REF/" + u, refNo); Assert.Equal(77, archiveId);

            // Removes the document, its task rows and the instance lookup together, as the three
            // checks after it show.
            ODA.vDeleteDocument(wf.ToString(), doc.ID);
            Assert.Null(ODA.GetDocumentByID(doc.ID));
            Assert.Equal(0, LastTask(doc.ID));
            Assert.Equal(-1, ODA.GetDocument(wf).ID);
        }

        /// <summary>
        /// Writes task rows with and without transactions and group ids, marks them read, and
        /// removes them per user and per finished step.
        /// </summary>
        [Fact]
        public void TaskRowsAreWrittenMarkedAndRemoved()
        {
            string u = Unique(), initiator = Employee("INIT", u), a = Employee("A", u), b = Employee("B", u), c = Employee("C", u);
            Document doc = NewDocument("Task" + u, initiator);
            doc.Status = Status.InWorkflow;
            ODA.UpdateDocumentRecord(doc);
            Guid wf = Guid.NewGuid();
            // A transaction row at Approve1 for user b. Its action_title is what the document
            // reports once a task points to it.
            int trans = (int)Db.Scalar("INSERT INTO wfl_transactions (wfl_instance_id, wfl_instance_name, user_name, status, action_title) " +
                                       "VALUES (@p0, 'Approve1', @p1, 1, 'Checked') RETURNING id", wf.ToString(), b);
            ODA.InsertDocumentWorkflow(doc, wf, a, "Assign1", 0, false);
            int rowA = LastTask(doc.ID);
            // The overload with a transaction id of 0 writes a second row for a, just as the first
            // overload does, so Assign1 holds two rows.
            ODA.InsertDocumentWorkflow(doc, wf, a, "Assign1", 0, false, 0);   // no transaction: as the first overload
            ODA.InsertDocumentWorkflow(doc, wf, b, "Approve1", 1, false, trans);
            Assert.Equal("Checked", ODA.GetDocumentByID(doc.ID).Document_Action_Title);
            // Group rows carry their group id, 5 here, which the assigned-users query returns in
            // GROUP_ID.
            ODA.InsertDocumentWorkflowGroup(doc, wf, c, "Group1", 0, false, 5);
            int rowC = LastTask(doc.ID);
            Func<string, DataTable> assigned = act => ODA.GET_ALL_ASSIGNED_USERS(act, doc.ID);
            Assert.Equal(new[] { a, a }, assigned("Assign1").Rows.Cast<DataRow>().Select(r => r["USERNAME"].ToString()));
            Assert.Equal(5, Convert.ToInt32(assigned("Group1").Rows[0]["GROUP_ID"]));
            Assert.Equal(0, assigned("Nothing1").Rows.Count);

            // Reads one user's flags straight from the task table in row order, so each row's
            // change can be seen.
            Func<string, int[]> readFlags = user => Db.Table("SELECT readflag FROM wfl_document_tasks WHERE document_id = @p0 AND document_approval_user = @p1 ORDER BY wfl_doc_id", doc.ID, user)
                                                        .Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0])).ToArray();
            ODA.UpdateDocumentReadStatus(doc.ID, a, Guid.NewGuid().ToString(), "InWorkflow", ReadStatus.Read);   // another instance: no change
            Assert.Equal(new[] { 0, 0 }, readFlags(a));
            // The username is matched without regard to case, and every row of a in this instance
            // turns to 1 at once.
            ODA.UpdateDocumentReadStatus(doc.ID, a.ToLower(), wf.ToString(), "InWorkflow", ReadStatus.Read);
            Assert.Equal(new[] { 1, 1 }, readFlags(a));
            // Marks the group task rows of the instance as read, which takes c's flag from 0 to 1.
            // UpdateTaskFlag then sets it back by row id.
            ODA.UpdateGroupDocumentRecords(wf.ToString());
            Assert.Equal(new[] { 1 }, readFlags(c));
            ODA.UpdateTaskFlag(rowC, 0);
            Assert.Equal(new[] { 0 }, readFlags(c));

            // Maps a transaction id to its document and activity. An unknown id gives an empty
            // table, not an error.
            DataTable action = ODA.GET_ACTION_DOCUMENT_INFO(trans);
            Assert.Equal(doc.ID, Convert.ToInt32(action.Rows[0]["DOCUMENT_ID"]));
            Assert.Equal("Approve1", action.Rows[0]["ACTIVITY_QUALIFIED_NAME"]);
            Assert.Equal(0, ODA.GET_ACTION_DOCUMENT_INFO(-1).Rows.Count);

            // Gives 1 when the user's task in this document carries a transaction id. The username
            // is matched without regard to case, and a has none.
            Assert.Equal(1, ODA.Get_TaskHasTransaction(doc.ID, b.ToLower()));
            Assert.Equal(0, ODA.Get_TaskHasTransaction(doc.ID, a));
            // Clearing a's log leaves b's transaction in place. After clearing b's, b no longer
            // counts, yet the Approve1 row itself survives, as the last check reads it.
            ODA.vDeleteTasksLog(doc.ID, a);
            Assert.Equal(1, ODA.Get_TaskHasTransaction(doc.ID, b));
            ODA.vDeleteTasksLog(doc.ID, b);
            Assert.Equal(0, ODA.Get_TaskHasTransaction(doc.ID, b));

            // the step at Assign1 is over (A acted, transaction 2): its rows go, the approve row takes the transaction
            int trans2 = (int)Db.Scalar("INSERT INTO wfl_transactions (wfl_instance_id, user_name, status) VALUES (@p0, @p1, 1) RETURNING id", wf.ToString(), a);
            // The arguments are the instance, A's task row, the step that ended, the step that
            // follows and the new transaction. The Group1 row is outside both steps and stays.
            ODA.DeleteDocumentRecords(wf.ToString(), rowA, "Assign1", "Approve1", trans2);
            Assert.Equal(0, assigned("Assign1").Rows.Count);
            Assert.Equal(1, assigned("Group1").Rows.Count);
            Assert.Equal(trans2, (int)Db.Scalar("SELECT user_transaction_id FROM wfl_document_tasks WHERE document_id = @p0 AND activity_qualified_name = 'Approve1'", doc.ID));
        }

        /// <summary>
        /// Shows that the pending, finished, sent, unread and per-menu lists each honour their
        /// filters.
        /// </summary>
        [Fact]
        public void TaskListsShowThePendingTasksByTheirFilters()
        {
            // The two initiators sit in departments 801 and 802, so the department filter can tell
            // d1 from d2.
            string u = Unique(), user = Employee("U", u), init1 = Employee("I1", u, 801), init2 = Employee("I2", u, 802);
            int menuId = (int)Db.Scalar("INSERT INTO wfl_menus SELECT coalesce(max(menu_id), 0) + 1, @p0 FROM wfl_menus RETURNING menu_id", "Menu" + u);
            // The form's name equals d1's title, which is what ties d1 to this form and its menu
            // in the filters below.
            int code = Form("List" + u, null, menuId);
            Guid wf1 = Guid.NewGuid(), wf2 = Guid.NewGuid(), wf3 = Guid.NewGuid();
            Document d1 = NewDocument("List" + u, init1), d2 = NewDocument("Other" + u, init2), d3 = NewDocument("Done" + u, init2);
            foreach (Document d in new[] { d1, d2, d3 }) { d.Status = Status.InWorkflow; ODA.UpdateDocumentRecord(d); }
            ODA.InsertDocumentWorkflow(d1, wf1, user, "Employee1", 0, false);
            ODA.InsertDocumentWorkflow(d2, wf2, user, "Employee1", 1, false);
            // Only the object's status changes, not the stored record. The task row written next
            // carries Approved, and that moves d3 out of the pending lists and into the finished
            // one.
            d3.Status = Status.Approved;
            ODA.InsertDocumentWorkflow(d3, wf3, user, "Approve1", 1, false);

            // The arguments are the initiator (display name or username), the from and to dates,
            // the department (-1 means none), unread only, and a single task id (0 means none).
            // The lambda returns the sorted document ids.
            Func<string, DateTime?, DateTime?, int, bool, int, int[]> mine = (initiator, from, to, dept, unread, task) =>
                ODA.GetAllNeedToApproveDocuments(null, user, 0, null, from, to, initiator, dept, unread, task, null, "0").Cast<Document>().Select(d => d.ID).OrderBy(i => i).ToArray();
            Assert.Equal(new[] { d1.ID, d2.ID }, mine(null, null, null, -1, false, 0));
            Assert.Equal(new[] { d2.ID }, mine("Name I2" + u, null, null, -1, false, 0));
            Assert.Equal(new[] { d2.ID }, mine(init2, null, null, -1, false, 0));
            Assert.Equal(new[] { d1.ID }, mine(null, null, null, 801, false, 0));
            // Only d1 was written with read flag 0, so only d1 counts as unread.
            Assert.Equal(new[] { d1.ID }, mine(null, null, null, -1, true, 0));
            Assert.Equal(new[] { d2.ID }, mine(null, null, null, -1, false, d2.ID));
            // Bounds of today on both sides include rows made today, so the date filter compares
            // whole days.
            Assert.Equal(new[] { d1.ID, d2.ID }, mine(null, DateTime.Today, DateTime.Today, -1, false, 0));
            Assert.Equal(new[] { d1.ID, d2.ID }, mine(null, NoDate, NoDate, -1, false, 0));
            Assert.Empty(mine(null, DateTime.Today.AddDays(1), null, -1, false, 0));
            Assert.Empty(mine(null, null, DateTime.Today.AddDays(-1), -1, false, 0));
            Document listed = ODA.GetAllNeedToApproveDocuments(null, user, 0, null, null, null, null, -1, false, d1.ID, null, "0").Cast<Document>().Single();
            Assert.Equal(new object[] { "List" + u, "Employee1", user, "Name I1" + u, false },
                         new object[] { listed.Title, listed.ActivityName, listed.user_name, listed.Initiator, listed.NeedsAction });

            // Other tests' rows also show up for all users, so the ids are cut down to this test's
            // three documents. The form is given by its code as text, and tasks as a
            // comma-separated id list.
            Func<string, string, int[]> all = (form, tasks) =>
                ODA.GetAllNeedToApproveDocumentsForAllUsers(null, 0, null, null, null, null, -1, false, form, tasks, null, null, "0", null)
                   .Cast<Document>().Select(d => d.ID).Where(i => i == d1.ID || i == d2.ID || i == d3.ID).OrderBy(i => i).ToArray();
            Assert.Equal(new[] { d1.ID, d2.ID }, all(null, null));
            Assert.Equal(new[] { d1.ID }, all(code.ToString(), null));
            // d3 is named in the task list yet stays out because it is approved.
            Assert.Equal(new[] { d2.ID, }, all(null, d2.ID + "," + d3.ID));

            Assert.Equal(1, ODA.Get_WF_UNread_Task_Count(null, user, null, null, null));
            Assert.Equal(0, ODA.Get_WF_UNread_Task_Count(null, user, DateTime.Today.AddDays(1), null, null));
            // Only d3 is finished for this user. Adding d1's id as the task filter leaves nothing,
            // since d1 is still pending.
            Assert.Equal(new[] { d3.ID }, ODA.GetFinishedDocuments(user, NoDate, NoDate, 0).Cast<Document>().Select(d => d.ID));
            Assert.Empty(ODA.GetFinishedDocuments(user, NoDate, NoDate, d1.ID).Cast<Document>());
            // Sent documents are found by initiator and include the finished d3.
            Assert.Equal(new[] { d2.ID, d3.ID }, ODA.GetSentDocuments(init2, DateTime.Today, DateTime.Today, 0).Cast<Document>().Select(d => d.ID).OrderBy(i => i));
            Assert.Empty(ODA.GetSentDocuments(init2, DateTime.Today.AddDays(1), NoDate, 0).Cast<Document>());

            // Rows without a menu id may appear too, so the check picks the single row that has
            // one: this test's menu, with d1 as its one task.
            DataTable menus = ODA.GetMenuFormsCount(user, DateTime.Today, DateTime.Today);
            DataRow menu = menus.Rows.Cast<DataRow>().Single(r => r["MENU_ID"] != DBNull.Value);
            Assert.Equal(new object[] { menuId, "List" + u, 1 }, new object[] { Convert.ToInt32(menu["MENU_ID"]), menu["FORM_NAME"], Convert.ToInt32(menu["TASK_COUNT"]) });
            Assert.Equal(0, ODA.GetMenuFormsCount(user, DateTime.Today.AddDays(1), DateTime.Today.AddDays(1)).Rows.Count);
        }

        /// <summary>
        /// Follows a workflow's activities in event order and asks what the user is waiting on.
        /// </summary>
        [Fact]
        public void ActivityTrackingTellsWhetherTheUserIsAwaited()
        {
            string u = Unique(), initiator = Employee("INIT", u), user = Employee("E", u);
            Document doc = NewDocument("Track" + u, initiator);
            doc.Status = Status.InWorkflow;
            ODA.UpdateDocumentRecord(doc);
            string wf = Guid.NewGuid().ToString();
            ODA.InsertDocumentWorkflow(doc, new Guid(wf), user, "Employee1", 0, false);
            ODA.InsertDocumentWorkflow(doc, new Guid(wf), user, "ListenApproval1", 0, false);
            // The current activity is the most recent task row, and the next executing one follows
            // the given event order.
            Assert.Equal("ListenApproval1", ODA.dtGetCurrentActivity(wf).Rows[0]["QUALIFIED_NAME"]);
            int order = Convert.ToInt32(ODA.dtGetUserActivity(wf, "Employee1").Rows[0]["EVENT_ORDER"]);
            Assert.Equal("ListenApproval1", ODA.dtGetNextExecutingActivity(wf, order).Rows[0]["QUALIFIED_NAME"]);
            Assert.Equal(0, ODA.dtGetUserActivity(wf, "Nothing1").Rows.Count);

            bool listen, assign;
            // After Employee1 comes a ListenApproval activity, so listen is set and assign is not.
            ODA.GetUserAction(out listen, out assign, wf, "Employee1");
            Assert.True(listen); Assert.False(assign);
            ODA.GetUserAction(out listen, out assign, wf, "ListenApproval1");   // nothing came after it
            Assert.False(listen || assign);
            // Adding an assign activity after ListenApproval1 sets assign for it.
            ODA.InsertDocumentWorkflow(doc, new Guid(wf), user, "AssignDocument1", 0, false);
            ODA.GetUserAction(out listen, out assign, wf, "ListenApproval1");
            Assert.False(listen); Assert.True(assign);
            ODA.GetUserAction(out listen, out assign, wf, "Employee1");          // Employee1 was followed by another one
            Assert.False(listen || assign);

            // Only the initiator may end the process, with the username matched without regard to
            // case. Once the document is archived, even the initiator may not.
            Assert.True(ODA.bProcessIsTerminable(initiator.ToLower(), wf));
            Assert.False(ODA.bProcessIsTerminable(user, wf));
            doc.Status = Status.Archived;
            ODA.UpdateDocumentRecord(doc);
            Assert.False(ODA.bProcessIsTerminable(initiator, wf));
        }

        /// <summary>
        /// Stores form control values, including a 40000-character one, and finds documents by form
        /// and by content.
        /// </summary>
        [Fact]
        public void FormControlsAreStoredWholeAndSearched()
        {
            string u = Unique(), initiator = Employee("INIT", u), other = Employee("O", u);
            int code = Form("Ctl" + u, "ctl" + u + ".html");
            Document doc = NewDocument("Ctl" + u, initiator);
            string longList = string.Concat(Enumerable.Range(0, 4000).Select(i => "item" + i.ToString("00000") + ";"));   // 40000 characters
            ODA.InsertDocumentControls(doc.ID, "txtName", "Alice Smith", (int)ControlType.TextBoxOnly);
            ODA.InsertDocumentControls(doc.ID, "txtEmpty", "", (int)ControlType.TextBox);
            ODA.InsertDocumentControls(doc.ID, "lstItems", longList, (int)ControlType.CheckBoxList);
            // The XML overload takes the same four fields. The &amp; entity comes back as a plain
            // ampersand, and type 3 reads back as DropDownList.
            ODA.InsertDocumentControls("<Controls><Control><DOCUMENT_ID>" + doc.ID + "</DOCUMENT_ID><CONTROL_ID>ddlCity</CONTROL_ID>" +
                                       "<CONTROL_VALUE>Cairo &amp; Giza</CONTROL_VALUE><CONTROL_TYPE>3</CONTROL_TYPE></Control></Controls>");
            // Only two of the four controls leave rows in the extension table. The read below
            // still returns all four values whole and in insert order.
            Assert.Equal(2, (long)Db.Scalar("SELECT count(*) FROM wfl_document_control_ext WHERE document_id = @p0", doc.ID));
            // Controls can be looked up by document id or by form name, and both give the same
            // list.
            foreach (var controls in new[] { ODA.GetDocumentControls(doc.ID), ODA.GetDocumentControls("Ctl" + u) })
            {
                Assert.Equal(new[] { "txtName|Alice Smith|TextBoxOnly", "txtEmpty||TextBox", "lstItems|" + longList + "|CheckBoxList", "ddlCity|Cairo & Giza|DropDownList" },
                             controls.Select(c => c.Control_Id + "|" + c.Control_Value + "|" + c.Control_Type));
            }
            Assert.Empty(ODA.GetDocumentControls("NoForm" + u));

            Assert.Equal("Ctl" + u, ODA.sGetFormByHTML("ctl" + u + ".html"));
            Assert.Equal(code, ODA.nGetFormIDByHTML("ctl" + u + ".html"));
            // A form that is not found gives "" from the name lookup and -1 from the id lookup.
            Assert.Equal("", ODA.sGetFormByHTML("none.html"));
            Assert.Equal(-1, ODA.nGetFormIDByHTML("none.html"));

            Func<DataTable, int[]> ids = t => t.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["DOCUMENT_ID"])).ToArray();
            // Content terms are control=value pairs split by ";", matched as case-insensitive
            // substrings, so "giza" finds the city value.
            Assert.Equal(new[] { doc.ID }, ids(ODA.GetAllDocumentsByContent("Ctl" + u, initiator, "txtName=alice;ddlCity=giza")));
            // The form can be given by its code, and a bare term is found even at the very end of
            // the long list value.
            Assert.Equal(new[] { doc.ID }, ids(ODA.GetAllDocumentsByContent(code.ToString(), initiator, "item03999")));
            Assert.Empty(ids(ODA.GetAllDocumentsByContent("Ctl" + u, initiator, "txtName=cairo")));
            // Another user finds nothing, so the search is limited to the initiator's documents.
            Assert.Empty(ids(ODA.GetAllDocumentsByContent("Ctl" + u, other, "txtName=alice")));
            // Each comma-separated keyword here occurs in some control. The space-joined "smith
            // bob" counts as one phrase and misses.
            Assert.Equal(new[] { doc.ID }, ids(ODA.GetAllDocumentsByKeywords(initiator, "Ctl" + u, "smith, cairo", null)));
            // The form list is comma-separated and may mix names that do not exist with codes.
            Assert.Equal(new[] { doc.ID }, ids(ODA.GetAllDocumentsByKeywords(initiator, null, "Smith", "Nothing" + u + "," + code)));
            Assert.Empty(ids(ODA.GetAllDocumentsByKeywords(initiator, "Ctl" + u, "smith bob", null)));
            Assert.Empty(ids(ODA.GetAllDocumentsByKeywords(other, "Ctl" + u, "smith", null)));
        }

        /// <summary>
        /// Checks the version lookups for process assemblies and images, and the approval and group
        /// lookups per user.
        /// </summary>
        [Fact]
        public void ProcessVersionsAndDmsLookups()
        {
            // The employee's group list "4, 2" is stored unsorted and with a space.
            string u = Unique(), user = Employee("G", u, 0, "4, 2"), initiator = Employee("INIT", u);
            int code = Form("Proc" + u, null, null, 2);
            string assembly = "Process" + u + ", Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            // Two versions of the same assembly, 1 and 3. The lookup returns the highest.
            Db.Exec("INSERT INTO wfl_processes (process_loc, form_code, dll_version) VALUES (@p0, @p1, 1), (@p0, @p1, 3)", assembly, code);
            Assert.Equal(3, ODA.nGetProcessDLLVersion(assembly));
            Assert.Equal(-1, ODA.nGetProcessDLLVersion("Nothing" + u));
            Document doc = NewDocument("Proc" + u, initiator);
            ODA.Update_Task_Process_Img(doc.ID);
            // After Update_Task_Process_Img the image version reads 3 by form code or by name, and
            // 0 for an unknown form.
            Assert.Equal(3, ODA.nGetProcessImageVersion(code.ToString()));
            Assert.Equal(3, ODA.nGetProcessImageVersion("Proc" + u));
            Assert.Equal(0, ODA.nGetProcessImageVersion("Nothing" + u));

            doc.Status = Status.InWorkflow;
            ODA.UpdateDocumentRecord(doc);
            ODA.InsertDocumentWorkflow(doc, Guid.NewGuid(), user, "Employee1", 0, true);
            // The username is matched without regard to case, and the open task is reported with
            // IS_PENDING 1.
            DataTable approval = ODA.getDocumentApprovalByDocID(user.ToLower(), doc.ID);
            Assert.Equal(new object[] { 1, "Employee1", 1 },
                         new object[] { approval.Rows.Count, approval.Rows[0]["ACTIVITY_QUALIFIED_NAME"], Convert.ToInt32(approval.Rows[0]["IS_PENDING"]) });
            Assert.Equal(0, ODA.getDocumentApprovalByDocID(initiator, doc.ID).Rows.Count);
            // Groups come back split, trimmed and in ascending order.
            Assert.Equal(new[] { "2", "4" }, ODA.getUserGroup(user).Rows.Cast<DataRow>().Select(r => r[0].ToString()));
            Assert.Equal(0, ODA.getUserGroup(initiator).Rows.Count);
        }

        /// <summary>
        /// Checks that a workflow item reads its task row once, and that the service passes its
        /// arguments through to event handlers.
        /// </summary>
        [Fact]
        public void WorkflowItemLoadsOnceAndTheServiceRaisesItsEvents()
        {
            string u = Unique(), initiator = Employee("INIT", u);
            Document doc = NewDocument("Item" + u, initiator), bare = NewDocument("Bare" + u, initiator);
            doc.Status = Status.Assigned;
            ODA.UpdateDocumentRecord(doc);
            Guid wf = Guid.NewGuid();
            ODA.InsertDocumentWorkflow(doc, wf, initiator, "Initiator1", 0, false);

            // WorkflowID and Status come from the document's task row, not from the Document
            // object.
            OracleDocumentWorkflowItem item = new OracleDocumentWorkflowItem(doc);
            Assert.Equal(wf, item.WorkflowID);
            Assert.Equal(Status.Assigned, item.Status);
            Db.Exec("UPDATE wfl_documents SET document_status = 'Approved' WHERE document_id = @p0", doc.ID);
            Assert.Equal(Status.Assigned, item.Status);   // loaded once
            item = new OracleDocumentWorkflowItem(doc) { Status = Status.Rejected };
            Assert.Equal(wf, item.WorkflowID);
            Assert.Equal(Status.Rejected, item.Status);   // set before the first read: kept
            DataRow row = Db.Table("SELECT document_id, document_status, document_workflow_id FROM wfl_document_tasks WHERE document_id = @p0", doc.ID).Rows[0];
            OracleDocumentWorkflowItem made = ODA.MakeDocumentWorkflow(row);                 // wraps the stored document
            Assert.Equal(new object[] { doc.ID, "Item" + u, wf }, new object[] { made.Document.ID, made.Document.Title, made.WorkflowID });
            // With no task row there is no workflow id, and reading it throws.
            Assert.Throws<InvalidOperationException>(() => new OracleDocumentWorkflowItem(bare).WorkflowID);

            DocumentService service = new DocumentService();
            var raised = new System.Collections.Generic.List<string>();
            // Joins every event argument into one string, so a single comparison checks all of
            // them and their order.
            EventHandler<ExternalDocumentEventArgs> record = (s, e) =>
                raised.Add(string.Join("|", e.InstanceId, ((Document)e.Document).ID, e.ApprovalUsername, e.Comments, e.Attatchments));
            service.RaiseApproveDocumentWorkflow(new OracleDocumentWorkflowItem(doc), "nobody");   // no handler: nothing happens
            service.RaiseApproveDocumentWorkflowEvent += record;
            service.RaiseRejectDocumentWorkflowEvent += record;
            service.RaiseAssignDocumentWorkflowEvent += record;
            service.RaiseApproveDocumentWorkflow(new OracleDocumentWorkflowItem(doc), "a");
            service.RaiseRejectDocumentWorkflow(new OracleDocumentWorkflowItem(doc), "r");
            service.RaiseAssignDocumentWorkflow(new OracleDocumentWorkflowItem(doc), "s");
            // Only this overload passes a comment and an attachment. The others leave both empty,
            // hence the trailing "||".
            service.RaiseAssignDocumentWorkflow(new OracleDocumentWorkflowItem(doc), "t", "note", "file.pdf");
            Assert.Equal(new[] { wf + "|" + doc.ID + "|a||", wf + "|" + doc.ID + "|r||", wf + "|" + doc.ID + "|s||", wf + "|" + doc.ID + "|t|note|file.pdf" }, raised);
            // Raising for a document without a task row throws, since the item's workflow id
            // cannot be read.
            Assert.Throws<InvalidOperationException>(() => service.RaiseRejectDocumentWorkflow(new OracleDocumentWorkflowItem(bare), "r"));
        }

        /// <summary>
        /// Writes errors per workflow instance and reads back only those of one instance.
        /// </summary>
        [Fact]
        public void ErrorsAreLoggedToTheDatabaseByWorkflow()
        {
            string wf = Guid.NewGuid().ToString();
            ErrorLogHandler handler = new ErrorLogHandler();
            // The arguments are the message, the activity that failed and the workflow instance
            // id.
            handler.nInsertErrorToDB("first failure", "Manager1", wf);
            handler.nInsertErrorToDB("second failure", "Approve1", wf);
            handler.nInsertErrorToDB("elsewhere", "Approve1", Guid.NewGuid().ToString());
            // Rows come back in insert order, with the SOURCE activity, and without the error
            // logged for the other instance.
            DataTable errors = handler.GetWorkflowErrors(wf);
            Assert.Equal(new[] { "first failure|Manager1", "second failure|Approve1" },
                         errors.Rows.Cast<DataRow>().Select(r => r["ERR_MESSAGE"] + "|" + r["SOURCE"]));
            Assert.Equal(0, handler.GetWorkflowErrors(Guid.NewGuid().ToString()).Rows.Count);
        }
    }
}
