-- The check list of events (Obmen_Check_List, Cl_Roll_Event_Check*): the event register TREG_EVENT, the users'
-- check-list states, the pause reasons, and the input (kinds 4, 5) and output (kinds 6, 7) events of the processes.

-- ===== The event register =====

-- INSERT_TREG_EVENT: a record of an event (a block of kind 4-7) for a post; the event's process is kept with it.
-- RETURN_COD 0 written, 1 no such event block, 2 no such post.
create function dbo.valtavansp_insert_treg_event(
    parid_role bigint, parid_user bigint, parid_event bigint, partoken varchar, parsost_event integer,
    parid_event_out bigint, parpriz_table integer, parmotive integer, out parreturn_cod integer)
language plpgsql as $$
declare
    vid_bp bigint;
begin
    select b.fk_id_bp into vid_bp from dbo.t_bo b where b.id_bo = parid_event and b.kod_type_bo between 4 and 7;
    if vid_bp is null then
        parreturn_cod := 1;
    elsif not exists (select 1 from dbo.t_post where id_post = parid_role) then
        parreturn_cod := 2;
    else
        insert into dbo.treg_event (id_role, id_user, id_bp, id_event, token, sost_event, id_event_out, priz_table, motive)
        values (parid_role, coalesce(parid_user, 0), vid_bp, parid_event, coalesce(partoken, '0'), parsost_event,
                coalesce(parid_event_out, 0), parpriz_table, coalesce(parmotive, 0));
        parreturn_cod := 0;
    end if;
end $$;

-- UPDATA_TREG_EVENT: the record's list mark (PRIZ_TABLE) changed. RETURN_COD 0 changed, 1 no such record.
create function dbo.valtavansp_updata_treg_event(parid_aux bigint, parpriz_table integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.treg_event set priz_table = parpriz_table where id_aux = parid_aux;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- TRUNCATE_TREG_EVENT: the register emptied
create function dbo.valtavansp_truncate_treg_event() returns void
language sql as $$ truncate table dbo.treg_event restart identity $$;

-- GET_RECORD_EVENT_FOR_CHECKLIST: the record in the order that INSERT_TREG_EVENT takes it, with the event's process
-- (col 2) and the process's priority (col 6)
create function dbo.valtavansp_get_record_event_for_checklist(parid_aux bigint)
returns table (id_role bigint, id_user bigint, id_bp bigint, id_event bigint, token text, sost_event integer,
               priority integer, id_event_out bigint, priz_table integer, motive integer)
language sql as $$
    select r.id_role, r.id_user, r.id_bp, r.id_event, r.token::text, r.sost_event, coalesce(p.priority, 0),
           r.id_event_out, r.priz_table, r.motive
    from dbo.treg_event r left join dbo.t_bp p on p.id_bp = r.id_bp
    where r.id_aux = parid_aux
$$;

-- VIB_ID_PROC_FOR_CHECKLIST: the process of the record's event
create function dbo.valtavansp_vib_id_proc_for_checklist(parid_aux bigint) returns table (id_bp bigint)
language sql as $$ select r.id_bp from dbo.treg_event r where r.id_aux = parid_aux $$;

-- VIB_SOST_FOR_CHECKLIST: when the record was written, and the state of its user (0, 0 for a record of no user)
create function dbo.valtavansp_vib_sost_for_checklist(parid_aux bigint)
returns table (date_event timestamp, mark_active integer, mark_freedom integer)
language sql as $$
    select r.date_event, coalesce(s.mark_active, 0), coalesce(s.mark_freedom, 0)
    from dbo.treg_event r left join dbo.t_user_state_checklist s on s.id_user = r.id_user
    where r.id_aux = parid_aux
$$;

-- VIB_TOKEN_FOR_CHECKLIST: the token (the launched process) of the record
create function dbo.valtavansp_vib_token_for_checklist(parid_aux bigint) returns table (token text)
language sql as $$ select r.token::text from dbo.treg_event r where r.id_aux = parid_aux $$;

-- ===== The lists of the check list =====

-- GET_LIST_EVENT_FOR_POST_CHECK: the input events of the post's processes, by the process's priority
create function dbo.valtavansp_get_list_event_for_post_check(parid_post bigint)
returns table (name_event text, name_bp text, priority integer, id_event bigint)
language sql as $$
    select b.name_bo::text, p.name_bp::text, p.priority, b.id_bo
    from dbo.t_bp p join dbo.t_bo b on b.fk_id_bp = p.id_bp and b.kod_type_bo in (4, 5)
    where p.fk_id_post = parid_post
    order by p.priority desc, p.name_bp, b.name_bo, b.id_bo
$$;

-- GET_LIST_EVENT_FOR_CHECKLIST_FOR_TABLE: the post's register records of one list (PRIZ_TABLE), the record's id last
create function dbo.valtavansp_get_list_event_for_checklist_for_table(parid_post bigint, parpriz_table integer)
returns table (name_event text, name_bp text, priority integer, id_aux bigint)
language sql as $$
    select coalesce(b.name_bo, '-')::text, coalesce(p.name_bp, '-')::text, coalesce(p.priority, 0), r.id_aux
    from dbo.treg_event r left join dbo.t_bo b on b.id_bo = r.id_event left join dbo.t_bp p on p.id_bp = r.id_bp
    where r.id_role = parid_post and r.priz_table = parpriz_table
    order by coalesce(p.priority, 0) desc, r.id_aux
$$;

-- GET_LIST_EVENT_FOR_CHECKLIST_FOR_TABLE2: the same for one user of the post
create function dbo.valtavansp_get_list_event_for_checklist_for_table2(
    parid_post bigint, parid_user bigint, parpriz_table integer)
returns table (name_event text, name_bp text, priority integer, id_aux bigint)
language sql as $$
    select coalesce(b.name_bo, '-')::text, coalesce(p.name_bp, '-')::text, coalesce(p.priority, 0), r.id_aux
    from dbo.treg_event r left join dbo.t_bo b on b.id_bo = r.id_event left join dbo.t_bp p on p.id_bp = r.id_bp
    where r.id_role = parid_post and r.id_user = parid_user and r.priz_table = parpriz_table
    order by coalesce(p.priority, 0) desc, r.id_aux
$$;

-- GET_LIST_USER_FOR_POST: the users of a post (a user is a person with an employee on the post)
create function dbo.valtavansp_get_list_user_for_post(parid_post bigint)
returns table (family text, name_person text, patronymic text, id_user bigint)
language sql as $$
    select coalesce(p.family, '')::text, coalesce(p.name_person, '')::text, coalesce(p.patronymic, '')::text, u.id_user
    from dbo.t_user u join dbo.t_person p on p.id_person = u.id_user
    where exists (select 1 from dbo.t_employee e where e.fk_id_person = p.id_person and e.fk_id_post = parid_post)
    order by p.family, p.name_person, p.patronymic, u.id_user
$$;

-- GET_LIST_MOTIVE: the reasons of a pause
create function dbo.valtavansp_get_list_motive() returns table (name_motive text, kod_motive integer)
language sql as $$ select m.name_motive::text, m.kod_motive from dbo.t_motive m order by m.kod_motive $$;

-- ===== Input and output events of the processes =====

-- LIST_INPUT_EVENT_FOR_CHECKLIST: the input events of a process (name, id)
create function dbo.valtavansp_list_input_event_for_checklist(parid_bp bigint)
returns table (name_event text, id_event bigint)
language sql as $$
    select b.name_bo::text, b.id_bo from dbo.t_bo b
    where b.fk_id_bp = parid_bp and b.kod_type_bo in (4, 5) order by b.id_bo
$$;

-- GET_LIST_INPUT_EVENT_FOR_CHECKLIST: the input events of a process (id as text, name)
create function dbo.valtavansp_get_list_input_event_for_checklist(parid_bp bigint)
returns table (id_event text, name_event text)
language sql as $$
    select b.id_bo::text, b.name_bo::text from dbo.t_bo b
    where b.fk_id_bp = parid_bp and b.kod_type_bo in (4, 5) order by b.id_bo
$$;

-- GET_LIST_INPUT_EVENT_FOR_CHECKLIST_dop: the output event (of any process) of the same name that feeds an input
-- event: one row (id as text, name); '0' and the name given when no process gives it
create function dbo.valtavansp_get_list_input_event_for_checklist_dop(parname_event varchar)
returns table (id_event text, name_event text)
language sql as $$
    select coalesce((select b.id_bo::text from dbo.t_bo b
                     where b.name_bo = parname_event and b.kod_type_bo in (6, 7) order by b.id_bo limit 1), '0'),
           parname_event::text
$$;

-- GET_LIST_OUTPUT_EVENT_FOR_CHECKLIST: the output events of a process (id as text, name)
create function dbo.valtavansp_get_list_output_event_for_checklist(parid_bp bigint)
returns table (id_event text, name_event text)
language sql as $$
    select b.id_bo::text, b.name_bo::text from dbo.t_bo b
    where b.fk_id_bp = parid_bp and b.kod_type_bo in (6, 7) order by b.id_bo
$$;

-- the input events (of any process) that an output event of this name launches, each with the post of its process:
-- post's name, event's name, post's id, process's id, event's id, and the post's queue (records waiting in its
-- team list, PRIZ_TABLE 1); one row with the post's name '0' and zeros when no process takes the event
create function dbo.f_output_input_event_for_checklist(parname_event varchar)
returns table (name_post text, name_event text, id_post bigint, id_bp bigint, id_event bigint, queue_post text)
language sql as $$
    select t.name_post::text, b.name_bo::text, t.id_post, p.id_bp, b.id_bo,
           (select count(*) from dbo.treg_event r where r.id_role = t.id_post and r.priz_table = 1)::text
    from dbo.t_bo b join dbo.t_bp p on p.id_bp = b.fk_id_bp join dbo.t_post t on t.id_post = p.fk_id_post
    where b.name_bo = parname_event and b.kod_type_bo in (4, 5)
    union all
    select '0', parname_event::text, 0, 0, 0, '0'
    where not exists (select 1 from dbo.t_bo b join dbo.t_bp p on p.id_bp = b.fk_id_bp join dbo.t_post t
                      on t.id_post = p.fk_id_post where b.name_bo = parname_event and b.kod_type_bo in (4, 5))
    order by 3, 5
$$;

-- GET_LIST_OUTPUT_INPUT_EVENT_FOR_CHECKLIST: post, event, post's id, process's id, event's id
create function dbo.valtavansp_get_list_output_input_event_for_checklist(parname_event varchar)
returns table (name_post text, name_event text, id_post bigint, id_bp bigint, id_event bigint)
language sql as $$
    select name_post, name_event, id_post, id_bp, id_event from dbo.f_output_input_event_for_checklist(parname_event)
$$;

-- GET_LIST_OUTPUT_INPUT_EVENT_FOR_CHECKLIST_AUGMENT: the same with the post's queue (SOST_DEP)
create function dbo.valtavansp_get_list_output_input_event_for_checklist_augment(parname_event varchar)
returns table (name_post text, name_event text, id_post bigint, id_bp bigint, id_event bigint, sost_dep text)
language sql as $$ select * from dbo.f_output_input_event_for_checklist(parname_event) $$;

-- ===== Each user's check-list state =====

-- GET_CURRENT_REC_USER_FOR_CHECKLIST: the user of a login; 0 for a login that is not there
create function dbo.valtavansp_get_current_rec_user_for_checklist(parlogin varchar, out parcurrent_rec_user bigint)
language sql as $$ select coalesce(dbo.f_user_of_login(parlogin), 0) $$;

-- INSERT_USER_STATE_FOR_CHECKLIST: the user's state set to its start when the user comes in (no right to rewrite,
-- free, no reason). RETURN_COD 0 set, 1 no such user.
create function dbo.valtavansp_insert_user_state_for_checklist(parid_user bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_user where id_user = parid_user) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_user_state_checklist (id_user, mark_active, mark_freedom, motive)
    values (parid_user, 0, 1, 0)
    on conflict (id_user) do update set mark_active = 0, mark_freedom = 1, motive = 0, date_change = localtimestamp;
    parreturn_cod := 0;
end $$;

-- READ_USER_STATE_FOR_CHECKLIST: MARK_ACTIVE, MARK_FREEDOM, MOTIVE of the user (no row for a user with no state)
create function dbo.valtavansp_read_user_state_for_checklist(parid_user bigint)
returns table (mark_active integer, mark_freedom integer, motive integer)
language sql as $$
    select s.mark_active, s.mark_freedom, s.motive from dbo.t_user_state_checklist s where s.id_user = parid_user
$$;

-- UPDATE_USER_STATE_FOR_CHECKLIST: the user's state changed. RETURN_COD 0 changed, 1 the user has no state.
create function dbo.valtavansp_update_user_state_for_checklist(
    parid_user bigint, parmark_active integer, parmark_freedom integer, parmotive integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_user_state_checklist
    set mark_active = parmark_active, mark_freedom = parmark_freedom, motive = parmotive, date_change = localtimestamp
    where id_user = parid_user;
    parreturn_cod := case when found then 0 else 1 end;
end $$;
