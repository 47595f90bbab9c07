-- Stand-in for Oracle's data dictionary: the views USER_PROCEDURES and ALL_TAB_COLUMNS that the code's own
-- SQL reads, over PostgreSQL's catalog. An Oracle package is a schema (see the header of stubs/Oracle/Common.cs).
-- Load before db/: psql -v ON_ERROR_STOP=1 -d mibera -f stubs/Oracle/dictionary.sql

-- USER_PROCEDURES' name columns concatenate as Oracle's VARCHAR2 does, where NULL counts as '':
-- OBJECT_NAME || '.' || PROCEDURE_NAME gives 'PROC.' for a procedure without package.
CREATE DOMAIN public.ora_dictionary_text AS text;
CREATE FUNCTION public.ora_dictionary_concat(public.ora_dictionary_text, public.ora_dictionary_text)
    RETURNS public.ora_dictionary_text LANGUAGE sql IMMUTABLE
    AS $$ SELECT nullif(coalesce($1::text, '') || coalesce($2::text, ''), '')::public.ora_dictionary_text $$;
CREATE OPERATOR public.|| (LEFTARG = public.ora_dictionary_text, RIGHTARG = public.ora_dictionary_text,
    FUNCTION = public.ora_dictionary_concat);

-- One row per procedure: in schema pkg, OBJECT_NAME 'PKG', PROCEDURE_NAME 'PROC', OBJECT_TYPE 'PACKAGE';
-- in public, OBJECT_NAME 'PROC', PROCEDURE_NAME NULL, OBJECT_TYPE 'PROCEDURE'. Overloads are listed once.
CREATE VIEW public.user_procedures AS
SELECT DISTINCT
    upper(CASE WHEN n.nspname = 'public' THEN p.proname ELSE n.nspname END)::public.ora_dictionary_text AS object_name,
    upper(CASE WHEN n.nspname = 'public' THEN NULL ELSE p.proname END)::public.ora_dictionary_text AS procedure_name,
    (CASE WHEN n.nspname = 'public' THEN 'PROCEDURE' ELSE 'PACKAGE' END)::varchar AS object_type
FROM pg_proc p
JOIN pg_namespace n ON n.oid = p.pronamespace
WHERE p.prokind = 'p'
  AND n.nspname NOT IN ('pg_catalog', 'information_schema') AND n.nspname NOT LIKE 'pg\_%';

-- One row per column of the user tables and views: OWNER is the upper-cased schema.
CREATE VIEW public.all_tab_columns AS
SELECT upper(n.nspname)::varchar AS owner,
       upper(c.relname)::varchar AS table_name,
       upper(a.attname)::varchar AS column_name,
       upper(format_type(a.atttypid, NULL))::varchar AS data_type
FROM pg_attribute a
JOIN pg_class c ON c.oid = a.attrelid
JOIN pg_namespace n ON n.oid = c.relnamespace
WHERE c.relkind IN ('r', 'p', 'v', 'm', 'f') AND a.attnum > 0 AND NOT a.attisdropped
  AND n.nspname NOT IN ('pg_catalog', 'information_schema') AND n.nspname NOT LIKE 'pg\_%';

GRANT SELECT ON public.user_procedures, public.all_tab_columns TO PUBLIC;
