-- Sample rows for the example host: an initiator, an approver who is absent today with a
-- replacement, the replacement and their manager.
INSERT INTO employees (id, hrs_emp_id, username, empname, email, position_id, department_id, manager_username, csr_grp_id) VALUES
  (1, 101, 'JSMITH', 'John Smith', 'jsmith@mibera.local', NULL, 1, 'MMANAGER', '1'),
  (2, 102, 'ADOE', 'Ann Doe', 'adoe@mibera.local', NULL, 1, 'MMANAGER', '1'),
  (3, 103, 'BLEE', 'Bob Lee', 'blee@mibera.local', NULL, 1, 'MMANAGER', '1'),
  (4, 104, 'MMANAGER', 'Mary Manager', 'mmanager@mibera.local', NULL, 1, NULL, '1');
INSERT INTO employee_absences (username, from_date, to_date, replacement_username)
  VALUES ('ADOE', current_date - 1, current_date + 7, 'BLEE');
