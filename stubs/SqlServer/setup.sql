-- Part of the SQL Server stand-in: the login role, and the T-SQL catalog views that the program reads,
-- made as PostgreSQL views in schema sys. Run in postgres and in template1, so new databases have them.
DO $$BEGIN CREATE ROLE sa LOGIN CREATEDB PASSWORD 'Codegen1'; EXCEPTION WHEN duplicate_object THEN NULL; END$$;

CREATE SCHEMA IF NOT EXISTS sys;
GRANT USAGE ON SCHEMA sys TO PUBLIC;

CREATE OR REPLACE VIEW sys.databases AS
    SELECT datname::text AS name FROM pg_database WHERE NOT datistemplate;

CREATE OR REPLACE VIEW sys.procedures AS
    SELECT p.oid::int AS object_id, p.proname::text AS name,
           n.nspname IN ('pg_catalog', 'information_schema') AS is_ms_shipped
    FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
    WHERE p.prokind = 'p';

CREATE OR REPLACE VIEW sys.parameters AS
    SELECT p.oid::int AS object_id, '@' || a.name AS name, a.parameter_id::int AS parameter_id, a.type::int AS user_type_id
    FROM pg_proc p,
         unnest(coalesce(p.proallargtypes, p.proargtypes::oid[]), p.proargnames) WITH ORDINALITY AS a(type, name, parameter_id)
    WHERE p.prokind = 'p';

CREATE OR REPLACE VIEW sys.types AS
    SELECT oid::int AS user_type_id,
           CASE typname WHEN 'int4' THEN 'int' WHEN 'int8' THEN 'bigint' WHEN 'int2' THEN 'smallint'
               WHEN 'bool' THEN 'bit' WHEN 'bit' THEN 'bit' WHEN 'bpchar' THEN 'char' WHEN 'numeric' THEN 'decimal'
               WHEN 'float8' THEN 'float' WHEN 'float4' THEN 'real' WHEN 'timestamp' THEN 'datetime'
               WHEN 'timestamptz' THEN 'datetimeoffset' WHEN 'bytea' THEN 'varbinary' WHEN 'uuid' THEN 'uniqueidentifier'
               ELSE typname::text END AS name
    FROM pg_type;

GRANT SELECT ON ALL TABLES IN SCHEMA sys TO PUBLIC;
