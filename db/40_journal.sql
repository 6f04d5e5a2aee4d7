-- The APMK (MelvaLix) event journal.

-- Write_Event_Journal: a record; its id comes back as a decimal, as SCOPE_IDENTITY() gives it.
create function dbo.valtavansp_write_event_journal(parkod_event integer, parname_event varchar, parid_user bigint)
returns numeric
language sql as $$
    insert into dbo.apmk_journal (kod_event, name_event, id_user)
    values (parkod_event, parname_event, parid_user) returning id_record::numeric
$$;

-- ReadRecordJournal: the date and name of one record; refuses a record that is not there.
create function dbo.valtavansp_readrecordjournal(parnumrecord integer)
returns table (date_event timestamp, name_event varchar)
language plpgsql as $$
begin
    return query select j.date_event, coalesce(j.name_event, '')::varchar from dbo.apmk_journal j
                 where j.id_record = parnumrecord;
    if not found then
        raise exception 'Записи журнала % нет', parnumrecord;
    end if;
end $$;

-- the records of the journal with who wrote them: date, event, the user's login, the user's id, the record's id
create function dbo.f_journal_rows()
returns table (date_event timestamp, name_event varchar, name_user varchar, id_user bigint, id_record integer,
               kod_event integer)
language sql as $$
    select j.date_event, coalesce(j.name_event, '')::varchar, coalesce(u.log_user, 'Неизвестный пользователь')::varchar,
           coalesce(j.id_user, 0), j.id_record, j.kod_event
    from dbo.apmk_journal j left join dbo.t_user u on u.id_user = j.id_user
$$;

-- READ_LOG: the records from a date to a date (both included) of an event (0: every event) by a user (0: every user).
create function dbo.valtavansp_read_log(pardate_start timestamp, pardate_fin timestamp, parkod_event integer,
                                        parid_user bigint)
returns table (date_event timestamp, name_event varchar, name_user varchar, id_user bigint, id_record integer)
language sql as $$
    select r.date_event, r.name_event, r.name_user, r.id_user, r.id_record from dbo.f_journal_rows() r
    where r.date_event between pardate_start and pardate_fin
      and (parkod_event = 0 or r.kod_event = parkod_event) and (parid_user = 0 or r.id_user = parid_user)
    order by r.date_event, r.id_record
$$;

-- READ_LOG_FOR_PRINT: every record of a user (0: of every user), to print.
create function dbo.valtavansp_read_log_for_print(parid_user bigint)
returns table (date_event timestamp, name_event varchar, name_user varchar, id_user bigint, id_record integer)
language sql as $$
    select r.date_event, r.name_event, r.name_user, r.id_user, r.id_record from dbo.f_journal_rows() r
    where parid_user = 0 or r.id_user = parid_user
    order by r.date_event, r.id_record
$$;
