-- The APMK (MelvaLix) event journal.

-- Write_Event_Journal: a record; its id comes back as a decimal, as SCOPE_IDENTITY() gives it.
create function dbo.valtavansp_write_event_journal(parkod_event integer, parname_event varchar, parid_user bigint)
returns numeric
language sql as $$
    insert into dbo.apmk_journal (kod_event, name_event, id_user)
    values (parkod_event, parname_event, parid_user) returning id_record::numeric
$$;
