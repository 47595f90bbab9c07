-- Stand-in for the Oracle workflow database (documents, tasks, transactions, form controls, forms/menus,
-- process designer versions, delay queue, process errors) and its packages WORKFLOW_DOCUMENT_PKG,
-- WORKFLOW_DOCUMENT_PKG_CORE, DBPKG_WORKFLOWDESIGNER, Pkg_DMS, DBPKG_USERSIDE (#18-#20, #24, #25) and the
-- package-less GET_CURRENT_ACTIVITY / GET_USER_ACTIVITY_STATUS / GET_NEXT_EXECUTING_ACTIVITY, in PostgreSQL 15.
-- Reads public.employees (db/10_employees.sql): username, empname, email, department_id, csr_grp_id.
-- Conventions: '' is treated as NULL (as Oracle does); user names compare with upper() on both sides;
-- a document belongs to the form whose form_name equals its document_title.

-- ===================================================================== tables
CREATE TABLE wfl_documents (
    document_id          serial PRIMARY KEY,
    document_title       varchar(500),
    document_description varchar(4000),
    document_depositor   varchar(100),
    document_category    varchar(50) NOT NULL DEFAULT 'General',   -- Category name
    document_status      varchar(50) NOT NULL DEFAULT 'Open',      -- Status name
    note                 varchar(4000),
    wfl_obj_id           integer,
    wfl_obj_value        varchar(4000),
    document_workflow_id varchar(36),                              -- workflow instance Guid, set by the first task row
    ref_no               varchar(30),
    archive_id           integer,
    created_date         timestamp NOT NULL DEFAULT now(),
    last_updated_date    timestamp NOT NULL DEFAULT now()
);

-- one row per step and assignee; wfl_doc_id is the TRANSACTION_ID / WFL_DOC_ID the callers see
CREATE TABLE wfl_document_tasks (
    wfl_doc_id              serial PRIMARY KEY,
    document_id             integer NOT NULL REFERENCES wfl_documents ON DELETE CASCADE,
    document_approval_user  varchar(100),
    document_is_group       integer NOT NULL DEFAULT 0,
    group_id                integer,
    document_workflow_id    varchar(36),
    document_status         varchar(50),
    activity_qualified_name varchar(500),
    readflag                integer,
    allow_form_edit         integer NOT NULL DEFAULT 0,
    user_transaction_id     integer,
    created_date            timestamp NOT NULL DEFAULT now(),
    last_updated_date       timestamp NOT NULL DEFAULT now()
);
CREATE INDEX wfl_document_tasks_doc ON wfl_document_tasks (document_id);
CREATE INDEX wfl_document_tasks_wf ON wfl_document_tasks (document_workflow_id);

-- transaction history written by DBPKG_USERSIDE.DBP_AddTrans (status = Component.DAl.DocumentStatus code)
CREATE TABLE wfl_transactions (
    id                 serial PRIMARY KEY,
    wfl_instance_id    varchar(36),
    wfl_instance_name  varchar(500),
    user_name          varchar(200),
    status             integer,
    comments           varchar(4000),
    attachments        varchar(4000),
    action_title       varchar(500),
    trans_date         timestamp NOT NULL DEFAULT now()
);
CREATE INDEX wfl_transactions_wf ON wfl_transactions (wfl_instance_id);

-- activity tracking: one event each time a workflow instance reaches a different activity
-- (from task rows and from transactions that name their activity)
CREATE TABLE wfl_activity_events (
    event_order     serial PRIMARY KEY,
    wfl_instance_id varchar(36) NOT NULL,
    qualified_name  varchar(500) NOT NULL,
    action_title    varchar(500),
    event_date      timestamp NOT NULL DEFAULT now()
);
CREATE INDEX wfl_activity_events_wf ON wfl_activity_events (wfl_instance_id);

CREATE TABLE wfl_delay_queue (
    id                     serial PRIMARY KEY,
    wfl_instance_id        varchar(36),
    activity_name          varchar(500),
    delay_duration_minutes integer,
    username               varchar(200),
    document_id            integer,
    created_date           timestamp NOT NULL DEFAULT now(),
    due_date               timestamp
);

CREATE TABLE wfl_process_errors (
    id                   serial PRIMARY KEY,
    document_workflow_id varchar(100),
    err_message          text,
    source               varchar(500),
    err_date             timestamp NOT NULL DEFAULT now()
);

CREATE TABLE wfl_document_controls (
    doc_ctrl_id   serial PRIMARY KEY,
    document_id   integer NOT NULL,
    control_id    varchar(500),
    control_value text,            -- 'extend' when the value is stored in wfl_document_control_ext pieces
    control_type  integer
);
CREATE INDEX wfl_document_controls_doc ON wfl_document_controls (document_id);

CREATE TABLE wfl_document_control_ext (
    id            serial PRIMARY KEY,
    document_id   integer,
    doc_ctrl_id   integer NOT NULL REFERENCES wfl_document_controls ON DELETE CASCADE,
    control_id    varchar(500),
    control_value text,
    control_type  integer
);

CREATE TABLE wfl_menus (
    menu_id   integer PRIMARY KEY,
    menu_name varchar(500)
);

CREATE TABLE wfl_forms (
    form_code  integer PRIMARY KEY,
    form_name  varchar(500) NOT NULL UNIQUE,
    form_html  varchar(1000),
    form_url   varchar(1000),
    menu_id    integer REFERENCES wfl_menus,
    processimg integer NOT NULL DEFAULT 0
);

-- process designer: one row per published process assembly
CREATE TABLE wfl_processes (
    process_id  serial PRIMARY KEY,
    process_loc varchar(1000) NOT NULL,   -- full assembly name
    form_code   integer,
    dll_version integer NOT NULL DEFAULT 1
);

-- ===================================================================== shared views / helpers
-- every task row with its document, in the columns of "the document row"; extra helper columns at the end
CREATE VIEW wfl_document_rows AS
SELECT t.wfl_doc_id              AS transaction_id,
       d.document_id, d.document_title, d.note, d.document_depositor, d.document_description,
       d.document_category, d.document_status, d.created_date, d.last_updated_date,
       coalesce(t.document_workflow_id, d.document_workflow_id) AS document_workflow_id,
       t.readflag, t.activity_qualified_name, t.wfl_doc_id, d.wfl_obj_id, d.wfl_obj_value,
       t.allow_form_edit,
       t.document_approval_user  AS user_name,
       coalesce(e.empname, d.document_depositor) AS initiator,
       coalesce(tr.action_title, '') AS action_title,
       t.document_status         AS task_status,
       t.created_date            AS task_date,
       t.group_id,
       e.department_id           AS initiator_department_id,
       f.form_code, f.menu_id
FROM wfl_documents d
LEFT JOIN wfl_document_tasks t ON t.document_id = d.document_id
LEFT JOIN employees e ON upper(e.username) = upper(d.document_depositor)
LEFT JOIN wfl_transactions tr ON tr.id = t.user_transaction_id
LEFT JOIN wfl_forms f ON upper(f.form_name) = upper(d.document_title);

-- a task row is pending (waiting for its user) unless its step or its document is finished
CREATE FUNCTION wfl_is_pending(p_task_status varchar, p_document_status varchar) RETURNS boolean
LANGUAGE sql IMMUTABLE AS $$
  SELECT coalesce(p_task_status, '') NOT IN ('Approved', 'Rejected', 'Archived', 'Deleted', 'Terminated')
     AND coalesce(p_document_status, '') NOT IN ('Archived', 'Deleted', 'Terminated')
$$;

-- "current,next": the instance's current activity, and the activity that followed the given one
CREATE FUNCTION wfl_needs_action_pair(p_wf varchar, p_qn varchar) RETURNS text
LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT c.qualified_name FROM wfl_activity_events c
                    WHERE c.wfl_instance_id = p_wf ORDER BY c.event_order DESC LIMIT 1), '')
         || ',' ||
         coalesce((SELECT n.qualified_name FROM wfl_activity_events n
                    WHERE n.wfl_instance_id = p_wf
                      AND n.event_order > (SELECT max(u.event_order) FROM wfl_activity_events u
                                            WHERE u.wfl_instance_id = p_wf AND u.qualified_name = p_qn)
                    ORDER BY n.event_order LIMIT 1), '')
$$;

-- the same rule ODA applies to Needs_action: both names equal and an assign-document or listen activity
CREATE FUNCTION wfl_needs_action(p_wf varchar, p_qn varchar) RETURNS boolean
LANGUAGE sql STABLE AS $$
  SELECT split_part(x, ',', 1) <> '' AND split_part(x, ',', 1) = split_part(x, ',', 2)
         AND (lower(split_part(x, ',', 1)) LIKE '%assigndocument%' OR lower(split_part(x, ',', 1)) LIKE '%listen%')
  FROM (SELECT wfl_needs_action_pair(p_wf, p_qn) AS x) s
$$;

-- record that an instance reached an activity (nothing when it is already the current one)
CREATE FUNCTION wfl_track_activity(p_wf varchar, p_qn varchar, p_action_title varchar) RETURNS void
LANGUAGE plpgsql AS $$
DECLARE v_last wfl_activity_events%ROWTYPE;
BEGIN
  IF nullif(p_wf, '') IS NULL OR nullif(p_qn, '') IS NULL THEN RETURN; END IF;
  SELECT * INTO v_last FROM wfl_activity_events WHERE wfl_instance_id = p_wf ORDER BY event_order DESC LIMIT 1;
  IF FOUND AND v_last.qualified_name = p_qn THEN
    IF nullif(p_action_title, '') IS NOT NULL THEN
      UPDATE wfl_activity_events SET action_title = p_action_title WHERE event_order = v_last.event_order;
    END IF;
  ELSE
    INSERT INTO wfl_activity_events (wfl_instance_id, qualified_name, action_title)
    VALUES (p_wf, p_qn, nullif(p_action_title, ''));
  END IF;
END $$;

-- ===================================================================== package-less activity procedures (#31-#33)
CREATE OR REPLACE PROCEDURE get_current_activity(p_document_workflow_id varchar, INOUT p_refcursor refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_refcursor FOR
    SELECT qualified_name, action_title, event_order FROM wfl_activity_events
     WHERE wfl_instance_id = p_document_workflow_id ORDER BY event_order DESC LIMIT 1;
END $$;

CREATE OR REPLACE PROCEDURE get_user_activity_status(p_document_workflow_id varchar, p_qualified_name varchar,
                                                     INOUT p_refcursor refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_refcursor FOR
    SELECT event_order, qualified_name, action_title FROM wfl_activity_events
     WHERE wfl_instance_id = p_document_workflow_id AND qualified_name = p_qualified_name
     ORDER BY event_order DESC LIMIT 1;
END $$;

CREATE OR REPLACE PROCEDURE get_next_executing_activity(p_document_workflow_id varchar, p_event_order integer,
                                                        INOUT p_refcursor refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_refcursor FOR
    SELECT qualified_name, action_title, event_order FROM wfl_activity_events
     WHERE wfl_instance_id = p_document_workflow_id AND event_order > p_event_order
     ORDER BY event_order LIMIT 1;
END $$;

-- ===================================================================== DBPKG_USERSIDE (#18-#20, #24, #25)
CREATE SCHEMA IF NOT EXISTS dbpkg_userside;

CREATE OR REPLACE PROCEDURE dbpkg_userside.dbp_addtrans(p_wfl_instance_id varchar, p_wfl_instance_name varchar,
    p_user_name varchar, p_status integer, p_comments varchar DEFAULT NULL, p_attachments varchar DEFAULT NULL,
    p_action_title varchar DEFAULT NULL, INOUT p_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_transactions (wfl_instance_id, wfl_instance_name, user_name, status, comments, attachments, action_title)
  VALUES (p_wfl_instance_id, nullif(p_wfl_instance_name, ''), p_user_name, p_status, nullif(p_comments, ''),
          nullif(p_attachments, ''), nullif(p_action_title, ''))
  RETURNING id INTO p_id;
  PERFORM wfl_track_activity(p_wfl_instance_id, p_wfl_instance_name, p_action_title);
END $$;

CREATE OR REPLACE PROCEDURE dbpkg_userside.dbp_deletewfltrans(p_id integer)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_document_tasks SET user_transaction_id = NULL WHERE user_transaction_id = p_id;
  DELETE FROM wfl_transactions WHERE id = p_id;
END $$;

-- pending tasks of a user per menu and form, created within the dates
CREATE OR REPLACE PROCEDURE dbpkg_userside.dbp_get_forms_menu_count(p_document_approval varchar,
    p_from_date timestamp DEFAULT NULL, p_to_date timestamp DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT r.menu_id, m.menu_name, r.form_code, f.form_name, count(*)::integer AS task_count,
           sum(CASE WHEN r.readflag = 0 THEN 1 ELSE 0 END)::integer AS unread_count
      FROM wfl_document_rows r
      LEFT JOIN wfl_forms f ON f.form_code = r.form_code
      LEFT JOIN wfl_menus m ON m.menu_id = r.menu_id
     WHERE upper(r.user_name) = upper(p_document_approval)
       AND wfl_is_pending(r.task_status, r.document_status)
       AND (p_from_date IS NULL OR r.task_date::date >= p_from_date::date)
       AND (p_to_date IS NULL OR r.task_date::date <= p_to_date::date)
     GROUP BY r.menu_id, m.menu_name, r.form_code, f.form_name
     ORDER BY r.menu_id, r.form_code;
END $$;

CREATE OR REPLACE PROCEDURE dbpkg_userside.dbp_insert_process_error(p_document_workflow_id varchar,
    p_err_message varchar DEFAULT NULL, p_source varchar DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_process_errors (document_workflow_id, err_message, source)
  VALUES (p_document_workflow_id, p_err_message, p_source);
END $$;

CREATE OR REPLACE PROCEDURE dbpkg_userside.dbp_get_workflow_errors(p_document_workflow_id varchar,
    INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT id, document_workflow_id, err_message, source, err_date FROM wfl_process_errors
     WHERE document_workflow_id = p_document_workflow_id ORDER BY id;
END $$;

-- ===================================================================== DBPKG_WORKFLOWDESIGNER (#28-#30)
CREATE SCHEMA IF NOT EXISTS dbpkg_workflowdesigner;

CREATE OR REPLACE PROCEDURE dbpkg_workflowdesigner.tbl_wflprocess_by_assembly(p_process_loc varchar,
    INOUT p_ref_cursor refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cursor FOR
    SELECT process_id, process_loc, form_code, dll_version FROM wfl_processes
     WHERE process_loc = p_process_loc ORDER BY dll_version DESC, process_id DESC;
END $$;

-- P_FORM: form code or form name
CREATE OR REPLACE PROCEDURE dbpkg_workflowdesigner.tbl_get_document_img_version(p_form varchar,
    INOUT p_ref_cursor refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cursor FOR
    SELECT form_code, form_name, processimg FROM wfl_forms
     WHERE form_code::text = p_form OR upper(form_name) = upper(p_form);
END $$;

-- the process image of the document's form is drawn again: its version number goes up
CREATE OR REPLACE PROCEDURE dbpkg_workflowdesigner.update_processimg_number(p_document_id integer)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_forms f SET processimg = f.processimg + 1
    FROM wfl_documents d
   WHERE d.document_id = p_document_id AND upper(f.form_name) = upper(d.document_title);
END $$;

-- ===================================================================== Pkg_DMS (#34-#36)
CREATE SCHEMA IF NOT EXISTS pkg_dms;

-- the user's task rows (pending and done) on the document
CREATE OR REPLACE PROCEDURE pkg_dms.dbp_check_document_approval(p_doc_id integer, p_username varchar,
    INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT wfl_doc_id AS transaction_id, document_id, document_approval_user AS username, document_status,
           activity_qualified_name, readflag, allow_form_edit, document_workflow_id, created_date,
           CASE WHEN wfl_is_pending(t.document_status, (SELECT d.document_status FROM wfl_documents d
                                                          WHERE d.document_id = t.document_id)) THEN 1 ELSE 0 END AS is_pending
      FROM wfl_document_tasks t
     WHERE t.document_id = p_doc_id AND upper(t.document_approval_user) = upper(p_username)
     ORDER BY t.wfl_doc_id;
END $$;

-- the user's groups (employees.csr_grp_id, a comma list)
CREATE OR REPLACE PROCEDURE pkg_dms.dbp_getusergroup(p_username varchar, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT DISTINCT trim(g) AS group_id
      FROM employees e, unnest(string_to_array(e.csr_grp_id, ',')) AS g
     WHERE upper(e.username) = upper(p_username) AND trim(g) <> ''
     ORDER BY 1;
END $$;

CREATE OR REPLACE PROCEDURE pkg_dms.dbp_get_all_assigned_users(p_doc_id integer, p_activity_qualified_name varchar,
    INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT t.document_approval_user AS username, e.empname, e.email, t.readflag, t.document_status,
           t.group_id, t.wfl_doc_id AS transaction_id
      FROM wfl_document_tasks t
      LEFT JOIN employees e ON upper(e.username) = upper(t.document_approval_user)
     WHERE t.document_id = p_doc_id AND t.activity_qualified_name = p_activity_qualified_name
     ORDER BY t.wfl_doc_id;
END $$;

-- ===================================================================== WORKFLOW_DOCUMENT_PKG (#37-#67)
CREATE SCHEMA IF NOT EXISTS workflow_document_pkg;

-- #37: the document's workflow (one row per document that has a workflow)
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_select_document_workflow(p_document_id integer,
    INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT document_id, document_status, document_workflow_id FROM wfl_documents
     WHERE document_id = p_document_id AND document_workflow_id IS NOT NULL;
END $$;

-- #38: the document with its latest task row
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_select_document_by_id(p_document_id integer,
    INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT * FROM wfl_document_rows WHERE document_id = p_document_id
     ORDER BY wfl_doc_id DESC NULLS LAST LIMIT 1;
END $$;

-- #39: the workflow's document rows, oldest task first (the caller keeps the last)
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_select_doc_workflow_info(p_document_workflow_id varchar,
    INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT r.* FROM wfl_document_rows r
     WHERE r.document_id IN (SELECT d.document_id FROM wfl_documents d WHERE d.document_workflow_id = p_document_workflow_id)
       AND (r.wfl_doc_id IS NULL OR r.document_workflow_id = p_document_workflow_id)
     ORDER BY r.wfl_doc_id NULLS FIRST;
END $$;

-- #40
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_update_document(p_document_id integer, p_document_status varchar)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_documents SET document_status = p_document_status, last_updated_date = now()
   WHERE document_id = p_document_id;
END $$;

-- #41: a task row for one assignee of a step
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_insert_document_workflow(p_document_id integer,
    p_document_approval_user varchar, p_document_is_group integer DEFAULT 0, p_document_workflow_id varchar DEFAULT NULL,
    p_document_status varchar DEFAULT NULL, p_activity_qualified_name varchar DEFAULT NULL, p_readflag integer DEFAULT 0,
    p_allow_form_edit integer DEFAULT 0, p_group_id integer DEFAULT NULL, p_user_transaction_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_document_tasks (document_id, document_approval_user, document_is_group, group_id, document_workflow_id,
                                  document_status, activity_qualified_name, readflag, allow_form_edit, user_transaction_id)
  SELECT p_document_id, p_document_approval_user, coalesce(p_document_is_group, 0), p_group_id, p_document_workflow_id,
         coalesce(p_document_status, d.document_status), p_activity_qualified_name, p_readflag,
         coalesce(p_allow_form_edit, 0), p_user_transaction_id
    FROM wfl_documents d WHERE d.document_id = p_document_id;
  IF NOT FOUND THEN
    RAISE EXCEPTION 'document % does not exist', p_document_id;
  END IF;
  UPDATE wfl_documents SET document_workflow_id = coalesce(p_document_workflow_id, document_workflow_id),
                           last_updated_date = now()
   WHERE document_id = p_document_id;
  PERFORM wfl_track_activity(p_document_workflow_id, p_activity_qualified_name, NULL);
END $$;

-- #42
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_insert_document(p_document_title varchar,
    p_document_description varchar DEFAULT NULL, p_document_depositor varchar DEFAULT NULL,
    p_document_category varchar DEFAULT 'General', p_wfl_obj_value varchar DEFAULT NULL, p_note varchar DEFAULT NULL,
    p_wfl_obj_id integer DEFAULT NULL, INOUT p_document_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_documents (document_title, document_description, document_depositor, document_category,
                             wfl_obj_value, note, wfl_obj_id)
  VALUES (p_document_title, p_document_description, p_document_depositor, coalesce(nullif(p_document_category, ''), 'General'),
          p_wfl_obj_value, p_note, p_wfl_obj_id)
  RETURNING document_id INTO p_document_id;
END $$;

-- #43: the user's pending tasks
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_getinworkflowdocforuser(p_document_approval_user varchar,
    p_wfl_obj_id integer DEFAULT NULL, p_wfl_obj_value varchar DEFAULT NULL, p_initiator varchar DEFAULT NULL,
    p_deptid integer DEFAULT -1, p_taskid integer DEFAULT NULL, p_date_from timestamp DEFAULT NULL,
    p_date_to timestamp DEFAULT NULL, p_menuid varchar DEFAULT NULL, p_needs_action integer DEFAULT NULL,
    p_pause_by_intitiator integer DEFAULT 0, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT r.*, wfl_needs_action_pair(r.document_workflow_id, r.activity_qualified_name) AS needs_action
      FROM wfl_document_rows r
     WHERE upper(r.user_name) = upper(p_document_approval_user)
       AND wfl_is_pending(r.task_status, r.document_status)
       AND (coalesce(p_wfl_obj_id, 0) <= 0 OR r.wfl_obj_id = p_wfl_obj_id)
       AND (nullif(p_wfl_obj_value, '') IS NULL OR r.wfl_obj_value = p_wfl_obj_value)
       AND (nullif(p_initiator, '') IS NULL OR upper(r.document_depositor) = upper(p_initiator)
            OR upper(r.initiator) = upper(p_initiator))
       AND (coalesce(p_deptid, -1) = -1 OR r.initiator_department_id = p_deptid)
       AND (coalesce(p_taskid, 0) <= 0 OR r.document_id = p_taskid)
       AND (p_date_from IS NULL OR r.task_date::date >= p_date_from::date)
       AND (p_date_to IS NULL OR r.task_date::date <= p_date_to::date)
       AND (nullif(p_menuid, '') IS NULL OR r.menu_id::text = ANY (string_to_array(replace(p_menuid, ' ', ''), ',')))
       AND (coalesce(p_needs_action, 0) <> 1 OR wfl_needs_action(r.document_workflow_id, r.activity_qualified_name))
       -- a paused document stays in the lists; with PauseTaskForInitiatorOnly only its initiator sees it
       AND (coalesce(p_pause_by_intitiator, 0) = 0 OR r.document_status <> 'Paused'
            OR upper(r.document_depositor) = upper(p_document_approval_user))
     ORDER BY r.task_date DESC, r.wfl_doc_id DESC;
END $$;

-- #44: pending tasks of all users
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_getinworkflowdocforuserall(p_wfl_obj_id integer DEFAULT NULL,
    p_wfl_obj_value varchar DEFAULT NULL, p_initiator varchar DEFAULT NULL, p_deptid integer DEFAULT -1,
    p_form_code integer DEFAULT NULL, p_taskid varchar DEFAULT NULL, p_sender varchar DEFAULT NULL,
    p_username varchar DEFAULT NULL, p_needs_action integer DEFAULT NULL, p_needsactionfrom varchar DEFAULT NULL,
    p_date_from timestamp DEFAULT NULL, p_date_to timestamp DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT r.*, wfl_needs_action_pair(r.document_workflow_id, r.activity_qualified_name) AS needs_action,
           s.sender
      FROM wfl_document_rows r
      -- the sender of a task: the user of the latest earlier task row of the instance at another activity
      LEFT JOIN LATERAL (SELECT p.document_approval_user AS sender FROM wfl_document_tasks p
                          WHERE p.document_workflow_id = r.document_workflow_id AND p.wfl_doc_id < r.wfl_doc_id
                            AND p.activity_qualified_name IS DISTINCT FROM r.activity_qualified_name
                          ORDER BY p.wfl_doc_id DESC LIMIT 1) s ON true
     WHERE r.wfl_doc_id IS NOT NULL
       AND wfl_is_pending(r.task_status, r.document_status)
       AND (coalesce(p_wfl_obj_id, 0) <= 0 OR r.wfl_obj_id = p_wfl_obj_id)
       AND (nullif(p_wfl_obj_value, '') IS NULL OR r.wfl_obj_value = p_wfl_obj_value)
       AND (nullif(p_initiator, '') IS NULL OR upper(r.document_depositor) = upper(p_initiator)
            OR upper(r.initiator) = upper(p_initiator))
       AND (coalesce(p_deptid, -1) = -1 OR r.initiator_department_id = p_deptid)
       AND (p_form_code IS NULL OR r.form_code = p_form_code)
       AND (nullif(trim(p_taskid), '') IS NULL
            OR r.document_id::text = ANY (string_to_array(replace(p_taskid, ' ', ''), ',')))
       AND (nullif(p_sender, '') IS NULL OR upper(s.sender) = upper(p_sender))
       AND (nullif(p_username, '') IS NULL OR upper(r.user_name) = upper(p_username))
       AND (coalesce(p_needs_action, 0) <> 1 OR wfl_needs_action(r.document_workflow_id, r.activity_qualified_name))
       AND (nullif(p_needsactionfrom, '') IS NULL OR upper(r.user_name) = upper(p_needsactionfrom))
       AND (p_date_from IS NULL OR r.task_date::date >= p_date_from::date)
       AND (p_date_to IS NULL OR r.task_date::date <= p_date_to::date)
     ORDER BY r.task_date DESC, r.wfl_doc_id DESC;
END $$;

-- #45: one row per unread pending task of the user
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_wf_unread_task_count(p_document_approval_user varchar,
    p_date_from timestamp DEFAULT NULL, p_date_to timestamp DEFAULT NULL, p_menuid varchar DEFAULT NULL,
    p_pause_by_intitiator integer DEFAULT 0, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT r.transaction_id, r.document_id, r.activity_qualified_name
      FROM wfl_document_rows r
     WHERE upper(r.user_name) = upper(p_document_approval_user)
       AND r.readflag = 0
       AND wfl_is_pending(r.task_status, r.document_status)
       AND (p_date_from IS NULL OR r.task_date::date >= p_date_from::date)
       AND (p_date_to IS NULL OR r.task_date::date <= p_date_to::date)
       AND (nullif(p_menuid, '') IS NULL OR r.menu_id::text = ANY (string_to_array(replace(p_menuid, ' ', ''), ',')))
       AND (coalesce(p_pause_by_intitiator, 0) = 0 OR r.document_status <> 'Paused'
            OR upper(r.document_depositor) = upper(p_document_approval_user));
END $$;

-- #46: documents the user has acted on (P_IsSent = 1: documents the user sent), one row per document
CREATE OR REPLACE PROCEDURE workflow_document_pkg.usp_getfinnisheddocforuser(p_username varchar,
    p_issent integer DEFAULT 0, p_fromdate timestamp DEFAULT NULL, p_todate timestamp DEFAULT NULL,
    p_taskid integer DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  IF coalesce(p_issent, 0) = 1 THEN
    OPEN p_ref_cur FOR
      SELECT x.* FROM (
        SELECT DISTINCT ON (r.document_id) r.*
          FROM wfl_document_rows r
         WHERE upper(r.document_depositor) = upper(p_username)
           AND r.document_status <> 'Open'
           AND (p_fromdate IS NULL OR r.created_date::date >= p_fromdate::date)
           AND (p_todate IS NULL OR r.created_date::date <= p_todate::date)
           AND (coalesce(p_taskid, 0) <= 0 OR r.document_id = p_taskid)
         ORDER BY r.document_id, r.wfl_doc_id DESC NULLS LAST) x
      ORDER BY x.created_date DESC, x.document_id DESC;
  ELSE
    OPEN p_ref_cur FOR
      SELECT x.* FROM (
        SELECT DISTINCT ON (r.document_id) r.transaction_id, r.document_id, r.document_title, r.note,
               r.document_depositor, r.document_description, r.document_category, r.document_status,
               r.created_date, r.last_updated_date, r.document_workflow_id, r.readflag, r.activity_qualified_name,
               r.wfl_doc_id, r.wfl_obj_id, r.wfl_obj_value, r.allow_form_edit, r.user_name, r.initiator,
               coalesce(nullif(r.action_title, ''), r.task_status) AS action_title, r.task_status, r.task_date,
               r.form_code, r.menu_id
          FROM wfl_document_rows r
         WHERE upper(r.user_name) = upper(p_username)
           AND NOT wfl_is_pending(r.task_status, NULL)
           AND (p_fromdate IS NULL OR r.task_date::date >= p_fromdate::date)
           AND (p_todate IS NULL OR r.task_date::date <= p_todate::date)
           AND (coalesce(p_taskid, 0) <= 0 OR r.document_id = p_taskid)
         ORDER BY r.document_id, r.wfl_doc_id DESC) x
      ORDER BY x.task_date DESC, x.document_id DESC;
  END IF;
END $$;

-- #47: mark the user's task rows of the document read or unread
CREATE OR REPLACE PROCEDURE workflow_document_pkg.update_read_status(p_document_approval_user varchar,
    p_document_id integer, p_document_status varchar DEFAULT NULL, p_document_workflow_id varchar DEFAULT NULL,
    p_readflag integer DEFAULT 1)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_document_tasks t SET readflag = p_readflag, last_updated_date = now()
   WHERE t.document_id = p_document_id
     AND upper(t.document_approval_user) = upper(p_document_approval_user)
     AND (nullif(p_document_workflow_id, '') IS NULL OR t.document_workflow_id = p_document_workflow_id);
END $$;

-- #48
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_archive_id_and_ref_no(p_document_id integer,
    INOUT p_ref_no varchar DEFAULT NULL, INOUT p_archive_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT coalesce(ref_no, ''), coalesce(archive_id, 0) INTO p_ref_no, p_archive_id
    FROM wfl_documents WHERE document_id = p_document_id;
  p_ref_no := coalesce(p_ref_no, '');
  p_archive_id := coalesce(p_archive_id, 0);
END $$;

-- #49: the document's latest task row id (0 when none)
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_wfl_doc_id_by_doc_id(p_document_id integer,
    INOUT p_wfl_doc_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT coalesce(max(wfl_doc_id), 0) INTO p_wfl_doc_id FROM wfl_document_tasks WHERE document_id = p_document_id;
END $$;

-- #50: the acted-on step is over: its task rows (every assignee at the current activity, and the acted-on row)
-- go; the approve activity's row of the instance is tied to the action's transaction
CREATE OR REPLACE PROCEDURE workflow_document_pkg.dbp_delete_tbl_documents(p_workflow_id varchar,
    p_transaction_id1 integer DEFAULT NULL, p_currentactivityqualifiedname text DEFAULT NULL,
    p_approveactivityqualifiedname text DEFAULT NULL, p_action_transaction_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM wfl_document_tasks t
   WHERE t.document_workflow_id = p_workflow_id
     AND wfl_is_pending(t.document_status, NULL)
     AND (t.wfl_doc_id = p_transaction_id1
          OR (nullif(p_currentactivityqualifiedname, '') IS NOT NULL
              AND t.activity_qualified_name = p_currentactivityqualifiedname));
  IF coalesce(p_action_transaction_id, 0) > 0 AND nullif(p_approveactivityqualifiedname, '') IS NOT NULL THEN
    UPDATE wfl_document_tasks SET user_transaction_id = p_action_transaction_id, last_updated_date = now()
     WHERE document_workflow_id = p_workflow_id AND activity_qualified_name = p_approveactivityqualifiedname
       AND user_transaction_id IS NULL;
  END IF;
END $$;

-- #51: a group task opened by one member reads as read for the whole group
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_update_tbl_documents(p_workflow_id varchar)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_document_tasks SET readflag = 1, last_updated_date = now()
   WHERE document_workflow_id = p_workflow_id AND group_id IS NOT NULL AND wfl_is_pending(document_status, NULL);
END $$;

-- #52: the initiator may terminate the instance while it still has pending tasks
CREATE OR REPLACE PROCEDURE workflow_document_pkg.process_is_terminable(p_document_approval_user varchar,
    p_document_workflow_id varchar, INOUT p_is_terminable integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT CASE WHEN count(*) > 0 THEN 1 ELSE 0 END INTO p_is_terminable
    FROM wfl_documents d
   WHERE d.document_workflow_id = p_document_workflow_id
     AND upper(d.document_depositor) = upper(p_document_approval_user)
     AND EXISTS (SELECT 1 FROM wfl_document_tasks t WHERE t.document_id = d.document_id
                    AND t.document_workflow_id = p_document_workflow_id
                    AND wfl_is_pending(t.document_status, d.document_status));
END $$;

-- #53
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_initiator(p_document_id integer, INOUT p_initiator varchar DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT coalesce(document_depositor, '') INTO p_initiator FROM wfl_documents WHERE document_id = p_document_id;
  p_initiator := coalesce(p_initiator, '');
END $$;

-- #54 (XML form): <Controls><Control><DOCUMENT_ID/><CONTROL_ID/><CONTROL_VALUE/><CONTROL_TYPE/></Control>...</Controls>
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_insert_document_elements(p_xml_content text)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_document_controls (document_id, control_id, control_value, control_type)
  SELECT x.document_id, x.control_id, nullif(x.control_value, ''), x.control_type
    FROM XMLTABLE('/*/*' PASSING xmlparse(document p_xml_content)
                  COLUMNS document_id integer PATH 'DOCUMENT_ID', control_id varchar PATH 'CONTROL_ID',
                          control_value text PATH 'CONTROL_VALUE', control_type integer PATH 'CONTROL_TYPE') AS x;
END $$;

-- #54 (one control): returns the new row id
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_insert_document_elements(p_document_id integer,
    p_control_id varchar, p_control_value text, p_control_type integer, INOUT p_doc_ctrl_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_document_controls (document_id, control_id, control_value, control_type)
  VALUES (p_document_id, p_control_id, p_control_value, p_control_type)
  RETURNING doc_ctrl_id INTO p_doc_ctrl_id;
END $$;

-- #55: one piece of a long value, in order
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_insert_document_ele_extend(p_document_id integer,
    p_tbl_document_control_id integer, p_control_id varchar, p_control_value text, p_control_type integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  INSERT INTO wfl_document_control_ext (document_id, doc_ctrl_id, control_id, control_value, control_type)
  VALUES (p_document_id, p_tbl_document_control_id, p_control_id, p_control_value, p_control_type);
END $$;

-- #56: the document's controls (P_DOCUMENT_ID = -99: those of the latest document of form P_FORM_NAME),
-- extended values put back together
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_gft_documnet_controls(p_document_id integer,
    p_form_name varchar DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
DECLARE v_doc integer := p_document_id;
BEGIN
  IF nullif(p_form_name, '') IS NOT NULL AND (p_document_id IS NULL OR p_document_id = -99) THEN
    SELECT max(d.document_id) INTO v_doc FROM wfl_documents d
     WHERE upper(d.document_title) = upper(p_form_name)
       AND EXISTS (SELECT 1 FROM wfl_document_controls c WHERE c.document_id = d.document_id);
  END IF;
  OPEN p_ref_cur FOR
    SELECT c.doc_ctrl_id, c.document_id, c.control_id,
           CASE WHEN c.control_value = 'extend' AND EXISTS (SELECT 1 FROM wfl_document_control_ext x WHERE x.doc_ctrl_id = c.doc_ctrl_id)
                THEN (SELECT string_agg(x.control_value, '' ORDER BY x.id) FROM wfl_document_control_ext x WHERE x.doc_ctrl_id = c.doc_ctrl_id)
                ELSE c.control_value END AS control_value,
           c.control_type
      FROM wfl_document_controls c
     WHERE c.document_id = v_doc
     ORDER BY c.doc_ctrl_id;
END $$;

-- documents the user may see: initiated by the user, or with a task row or a transaction of the user
CREATE FUNCTION wfl_user_sees_document(p_document_id integer, p_depositor varchar, p_workflow_id varchar,
                                       p_username varchar) RETURNS boolean
LANGUAGE sql STABLE AS $$
  SELECT nullif(p_username, '') IS NULL OR upper(p_depositor) = upper(p_username)
      OR EXISTS (SELECT 1 FROM wfl_document_tasks t WHERE t.document_id = p_document_id
                    AND upper(t.document_approval_user) = upper(p_username))
      OR EXISTS (SELECT 1 FROM wfl_transactions tr WHERE tr.wfl_instance_id = p_workflow_id
                    AND upper(tr.user_name) = upper(p_username))
$$;

-- a control value of a document, extended values whole
CREATE VIEW wfl_document_control_values AS
SELECT c.document_id, c.control_id, c.control_type,
       CASE WHEN c.control_value = 'extend' AND EXISTS (SELECT 1 FROM wfl_document_control_ext x WHERE x.doc_ctrl_id = c.doc_ctrl_id)
            THEN (SELECT string_agg(x.control_value, '' ORDER BY x.id) FROM wfl_document_control_ext x WHERE x.doc_ctrl_id = c.doc_ctrl_id)
            ELSE c.control_value END AS control_value
FROM wfl_document_controls c;

-- #57: documents of the form (code or name) whose controls match every criterion.
-- P_SEARCH_CRITERIA: criteria separated by ';', each CONTROL_ID=text (the control's value contains text)
-- or plain text (any control value contains it); case-insensitive.
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_gft_documents_by_content(p_form varchar, p_username varchar DEFAULT NULL,
    p_hr_integrated integer DEFAULT NULL, p_search_criteria text DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT d.document_id, d.document_title, d.document_description, d.document_depositor,
           coalesce(e.empname, d.document_depositor) AS initiator, d.document_category, d.document_status,
           d.created_date, d.last_updated_date, d.document_workflow_id, d.wfl_obj_id, d.wfl_obj_value, d.note
      FROM wfl_documents d
      LEFT JOIN employees e ON upper(e.username) = upper(d.document_depositor)
      LEFT JOIN wfl_forms f ON upper(f.form_name) = upper(d.document_title)
     WHERE (nullif(p_form, '') IS NULL OR upper(d.document_title) = upper(p_form) OR f.form_code::text = p_form)
       AND d.document_status <> 'Deleted'
       AND wfl_user_sees_document(d.document_id, d.document_depositor, d.document_workflow_id, p_username)
       AND NOT EXISTS (
         SELECT 1 FROM unnest(string_to_array(coalesce(p_search_criteria, ''), ';')) AS k(crit)
          WHERE trim(k.crit) <> ''
            AND NOT EXISTS (
              SELECT 1 FROM wfl_document_control_values v
               WHERE v.document_id = d.document_id
                 AND CASE WHEN position('=' IN k.crit) > 0
                          THEN upper(v.control_id) = upper(trim(split_part(k.crit, '=', 1)))
                               AND v.control_value ILIKE '%' || trim(substr(k.crit, position('=' IN k.crit) + 1)) || '%'
                          ELSE v.control_value ILIKE '%' || trim(k.crit) || '%' END))
     ORDER BY d.created_date DESC, d.document_id DESC;
END $$;

-- #58: documents of the form (or of the comma list P_SUB_MENU_FORMS of form names/codes) in which every
-- keyword (separated by blanks or commas) appears in the title, description, note or a control value
CREATE OR REPLACE PROCEDURE workflow_document_pkg.sp_get_documents_by_keywords(p_form_name varchar,
    p_username varchar DEFAULT NULL, p_search_criteria varchar DEFAULT NULL, p_hr_integrated integer DEFAULT NULL,
    p_sub_menu_forms varchar DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT d.document_id, d.document_title, d.document_description, d.document_depositor,
           coalesce(e.empname, d.document_depositor) AS initiator, d.document_category, d.document_status,
           d.created_date, d.last_updated_date, d.document_workflow_id, d.wfl_obj_id, d.wfl_obj_value, d.note
      FROM wfl_documents d
      LEFT JOIN employees e ON upper(e.username) = upper(d.document_depositor)
      LEFT JOIN wfl_forms f ON upper(f.form_name) = upper(d.document_title)
     WHERE (nullif(p_form_name, '') IS NULL OR upper(d.document_title) = upper(p_form_name) OR f.form_code::text = p_form_name)
       AND (nullif(p_sub_menu_forms, '') IS NULL
            OR EXISTS (SELECT 1 FROM unnest(string_to_array(p_sub_menu_forms, ',')) AS s(frm)
                        WHERE upper(trim(s.frm)) = upper(d.document_title) OR trim(s.frm) = f.form_code::text))
       AND d.document_status <> 'Deleted'
       AND wfl_user_sees_document(d.document_id, d.document_depositor, d.document_workflow_id, p_username)
       AND NOT EXISTS (
         SELECT 1 FROM regexp_split_to_table(coalesce(p_search_criteria, ''), '[\s,]+') AS k(word)
          WHERE k.word <> ''
            AND NOT (coalesce(d.document_title, '') ILIKE '%' || k.word || '%'
                     OR coalesce(d.document_description, '') ILIKE '%' || k.word || '%'
                     OR coalesce(d.note, '') ILIKE '%' || k.word || '%'
                     OR EXISTS (SELECT 1 FROM wfl_document_control_values v
                                 WHERE v.document_id = d.document_id AND v.control_value ILIKE '%' || k.word || '%')))
     ORDER BY d.created_date DESC, d.document_id DESC;
END $$;

-- #59: the form whose html page is P_FORMHTML (columns name, code)
CREATE OR REPLACE PROCEDURE workflow_document_pkg.getformbyhtml(p_formhtml varchar, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT form_code AS code, form_name AS name, form_html, form_url, menu_id FROM wfl_forms
     WHERE upper(form_html) = upper(p_formhtml) ORDER BY form_code;
END $$;

-- #60: the document and everything kept for it
CREATE OR REPLACE PROCEDURE workflow_document_pkg.dbp_delete_document(p_workflow_id varchar, p_document_id integer)
LANGUAGE plpgsql AS $$
BEGIN
  DELETE FROM wfl_document_controls WHERE document_id = p_document_id;
  DELETE FROM wfl_delay_queue WHERE document_id = p_document_id OR wfl_instance_id = p_workflow_id;
  DELETE FROM wfl_transactions WHERE wfl_instance_id = p_workflow_id;
  DELETE FROM wfl_activity_events WHERE wfl_instance_id = p_workflow_id;
  DELETE FROM wfl_documents WHERE document_id = p_document_id;   -- task rows cascade
END $$;

-- #61
CREATE OR REPLACE PROCEDURE workflow_document_pkg.update_readflag(p_transaction_id integer, p_readflag integer)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_document_tasks SET readflag = p_readflag, last_updated_date = now() WHERE wfl_doc_id = p_transaction_id;
END $$;

-- #62: a transaction (action) with its document
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_action_document_info(p_trans_id integer, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT tr.id AS trans_id, tr.wfl_instance_id, tr.wfl_instance_name, tr.user_name, tr.status, tr.comments,
           tr.attachments, tr.action_title, tr.trans_date,
           d.document_id, d.document_title, d.document_description, d.document_depositor, d.document_category,
           d.document_status, d.created_date, d.last_updated_date, d.document_workflow_id, d.note,
           (SELECT t.activity_qualified_name FROM wfl_document_tasks t WHERE t.user_transaction_id = tr.id
             ORDER BY t.wfl_doc_id DESC LIMIT 1) AS activity_qualified_name
      FROM wfl_transactions tr
      LEFT JOIN wfl_documents d ON d.document_workflow_id = tr.wfl_instance_id
     WHERE tr.id = p_trans_id;
END $$;

-- #63: the initiator's task rows of the document
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_workflow_initiator(p_docid integer, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT t.wfl_doc_id AS transaction_id, t.document_id, t.document_approval_user AS username, t.activity_qualified_name
      FROM wfl_document_tasks t JOIN wfl_documents d ON d.document_id = t.document_id
     WHERE t.document_id = p_docid AND upper(t.document_approval_user) = upper(d.document_depositor)
     ORDER BY t.wfl_doc_id;
END $$;

-- #64: 1 when the (replacement) user has a transaction on the document's workflow, else 0
CREATE OR REPLACE PROCEDURE workflow_document_pkg.get_taskhastransaction(p_document_id integer, p_repusername varchar,
    INOUT p_hastransaction integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  SELECT CASE WHEN count(*) > 0 THEN 1 ELSE 0 END INTO p_hastransaction
    FROM wfl_transactions tr JOIN wfl_documents d ON d.document_workflow_id = tr.wfl_instance_id
   WHERE d.document_id = p_document_id AND upper(tr.user_name) = upper(p_repusername);
END $$;

-- #65: the user's transaction log on the document's workflow
CREATE OR REPLACE PROCEDURE workflow_document_pkg.delete_tasks_log(p_document_id integer, p_username varchar)
LANGUAGE plpgsql AS $$
BEGIN
  UPDATE wfl_document_tasks SET user_transaction_id = NULL
   WHERE user_transaction_id IN (SELECT tr.id FROM wfl_transactions tr JOIN wfl_documents d ON d.document_workflow_id = tr.wfl_instance_id
                                  WHERE d.document_id = p_document_id AND upper(tr.user_name) = upper(p_username));
  DELETE FROM wfl_transactions tr USING wfl_documents d
   WHERE d.document_id = p_document_id AND d.document_workflow_id = tr.wfl_instance_id
     AND upper(tr.user_name) = upper(p_username);
END $$;

-- #66: the user of the instance's latest task row before the database activity, with the e-mail
CREATE OR REPLACE PROCEDURE workflow_document_pkg.aprov_usr_bfr_db_actvty(p_workflowinstanceid varchar,
    p_qualifiedname varchar DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  OPEN p_ref_cur FOR
    SELECT t.document_approval_user AS username, e.email AS company_email, e.empname,
           t.activity_qualified_name, t.document_id
      FROM wfl_document_tasks t
      LEFT JOIN employees e ON upper(e.username) = upper(t.document_approval_user)
     WHERE t.document_workflow_id = p_workflowinstanceid
       AND t.activity_qualified_name IS DISTINCT FROM p_qualifiedname
     ORDER BY t.wfl_doc_id DESC LIMIT 1;
END $$;

-- #67
CREATE OR REPLACE PROCEDURE workflow_document_pkg.insert_delay_queue(p_wfl_instance_id varchar, p_activity_name varchar,
    p_delay_duration_minutes numeric, p_username varchar DEFAULT NULL, p_document_id integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  -- the caller binds a double to an Int32 parameter: whole minutes are kept
  INSERT INTO wfl_delay_queue (wfl_instance_id, activity_name, delay_duration_minutes, username, document_id, due_date)
  VALUES (p_wfl_instance_id, p_activity_name, round(p_delay_duration_minutes)::integer, p_username, p_document_id,
          now() + make_interval(mins => coalesce(round(p_delay_duration_minutes)::integer, 0)));
END $$;

-- ===================================================================== WORKFLOW_DOCUMENT_PKG_CORE (#43, #44, #59, #64)
-- one employees table serves both HR-integrated and core installations, so these do the same work
CREATE SCHEMA IF NOT EXISTS workflow_document_pkg_core;

CREATE OR REPLACE PROCEDURE workflow_document_pkg_core.usp_getinworkflowdocforuser(p_document_approval_user varchar,
    p_wfl_obj_id integer DEFAULT NULL, p_wfl_obj_value varchar DEFAULT NULL, p_initiator varchar DEFAULT NULL,
    p_deptid integer DEFAULT -1, p_taskid integer DEFAULT NULL, p_date_from timestamp DEFAULT NULL,
    p_date_to timestamp DEFAULT NULL, p_menuid varchar DEFAULT NULL, p_needs_action integer DEFAULT NULL,
    p_pause_by_intitiator integer DEFAULT 0, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  CALL workflow_document_pkg.usp_getinworkflowdocforuser(p_document_approval_user, p_wfl_obj_id, p_wfl_obj_value,
       p_initiator, p_deptid, p_taskid, p_date_from, p_date_to, p_menuid, p_needs_action, p_pause_by_intitiator, p_ref_cur);
END $$;

CREATE OR REPLACE PROCEDURE workflow_document_pkg_core.usp_getinworkflowdocforuserall(p_wfl_obj_id integer DEFAULT NULL,
    p_wfl_obj_value varchar DEFAULT NULL, p_initiator varchar DEFAULT NULL, p_deptid integer DEFAULT -1,
    p_form_code integer DEFAULT NULL, p_taskid varchar DEFAULT NULL, p_sender varchar DEFAULT NULL,
    p_username varchar DEFAULT NULL, p_needs_action integer DEFAULT NULL, p_needsactionfrom varchar DEFAULT NULL,
    p_date_from timestamp DEFAULT NULL, p_date_to timestamp DEFAULT NULL, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  CALL workflow_document_pkg.usp_getinworkflowdocforuserall(p_wfl_obj_id, p_wfl_obj_value, p_initiator, p_deptid,
       p_form_code, p_taskid, p_sender, p_username, p_needs_action, p_needsactionfrom, p_date_from, p_date_to, p_ref_cur);
END $$;

CREATE OR REPLACE PROCEDURE workflow_document_pkg_core.getformbyhtml(p_formhtml varchar, INOUT p_ref_cur refcursor DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  CALL workflow_document_pkg.getformbyhtml(p_formhtml, p_ref_cur);
END $$;

CREATE OR REPLACE PROCEDURE workflow_document_pkg_core.get_taskhastransaction(p_document_id integer, p_repusername varchar,
    INOUT p_hastransaction integer DEFAULT NULL)
LANGUAGE plpgsql AS $$
BEGIN
  CALL workflow_document_pkg.get_taskhastransaction(p_document_id, p_repusername, p_hastransaction);
END $$;
