-- A new identifier for a class, object or node: one row, one bigint column (both libraries' GetIdentifier).
create function dbo.valtavansp_get_id_class() returns bigint
language sql as $$ select nextval('dbo.seq_id_class') $$;
