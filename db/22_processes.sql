-- Business processes (tBP), their blocks (tBO) and the connections between the blocks (tCONNECT).

-- WriteBD.INSERT_BP: a new process of a post. RETURN_COD 0 written, 1 the process is there already.
create function dbo.valtavansp_insert_bp(
    parid_bp bigint, parname_bp varchar, parfull_name_bp varchar, parpriority integer, pardate_create timestamp,
    pardescription varchar, parfk_id_post bigint, partype_bp integer, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_bp where id_bp = parid_bp) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_bp (id_bp, name_bp, full_name_bp, priority, date_create, description, fk_id_post, type_bp)
    values (parid_bp, parname_bp, parfull_name_bp, coalesce(parpriority, 0), pardate_create, pardescription,
            parfk_id_post, coalesce(partype_bp, 0));
    parreturn_cod := 0;
end $$;

-- WriteBD.INSERT_BO: a new block of a process. RETURN_COD 0 written, 1 the block is there already, 4 no such process.
create function dbo.valtavansp_insert_bo(
    parid_bo bigint, parfk_id_bp bigint, parname_bo varchar, parkod_type_bo integer, parpos_left integer,
    parpos_top integer, parsygn_y integer, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_bo where id_bo = parid_bo) then
        parreturn_cod := 1;
    elsif not exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp) then
        parreturn_cod := 4;
    else
        insert into dbo.t_bo (id_bo, fk_id_bp, name_bo, kod_type_bo, pos_left, pos_top, sygn_y, date_create)
        values (parid_bo, parfk_id_bp, parname_bo, parkod_type_bo, parpos_left, parpos_top, coalesce(parsygn_y, 0),
                pardate_create);
        parreturn_cod := 0;
    end if;
end $$;

-- WriteBD.INSERT_CONNECT: an arrow between two blocks of a process.
-- RETURN_COD 0 written, 1 the connection is there already, 4 bad data (a block that is not one of the process).
create function dbo.valtavansp_insert_connect(
    parid_connect bigint, parfk_id_bp bigint, partype_connect integer, parid_start_bo bigint, parid_fin_bo bigint,
    partag_y_n integer, pardata_figures varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_connect where id_connect = parid_connect) then
        parreturn_cod := 1;
        return;
    end if;
    if (select count(*) from dbo.t_bo where fk_id_bp = parfk_id_bp and id_bo in (parid_start_bo, parid_fin_bo))
       < (case when parid_start_bo = parid_fin_bo then 1 else 2 end) then
        parreturn_cod := 4;
        return;
    end if;
    insert into dbo.t_connect (id_connect, fk_id_bp, type_connect, id_start_bo, id_fin_bo, tag_y_n, data_figures)
    values (parid_connect, parfk_id_bp, partype_connect, parid_start_bo, parid_fin_bo, partag_y_n, pardata_figures);
    parreturn_cod := 0;
end $$;

-- ===== Kinds of blocks (t_bo.kod_type_bo) as the callers read them =====
-- 1 operation; 2, 3 decisions; 4 input event, 5 timed input event; 6 output event, 7 timed output event; 8 small square;
-- 11 entry into a sub-process ("sub-process<->event"), 12 exit from it; 14, 15 loops; 17 queue condition.
-- A process starts with its events 4, 5, 11 and finishes with its events 6, 7, 12.

-- the start ('in') and finish ('out') events of the processes of the main plan (sub-process procedures have their own)
create function dbo.f_proc_events()
returns table (id_bp bigint, id_bo bigint, name_bo varchar, kod_type_bo integer, direction varchar)
language sql stable as $$
    select o.fk_id_bp, o.id_bo, o.name_bo, o.kod_type_bo,
           (case when o.kod_type_bo in (4, 5, 11) then 'in' else 'out' end)::varchar
    from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
    where p.fk_id_sub_process is null and o.kod_type_bo in (4, 5, 6, 7, 11, 12)
$$;

-- ===== Processes =====

-- WriteBD.INSERT_BP_SUBPROCESS: a procedure of a sub-process. RETURN_COD 0 written, 1 the procedure is there already,
-- 3 bad data (no sub-process chosen: its combo box gives 0).
create function dbo.valtavansp_insert_bp_subprocess(
    parid_bp bigint, parname_bp varchar, parfull_name_bp varchar, parpriority integer, pardate_create timestamp,
    pardescription varchar, parfk_id_post bigint, parfk_id_sub_process bigint, partype_bp integer,
    out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_bp where id_bp = parid_bp) then
        parreturn_cod := 1;
    elsif coalesce(parfk_id_sub_process, 0) <= 0 then
        parreturn_cod := 3;
    else
        insert into dbo.t_bp (id_bp, name_bp, full_name_bp, priority, date_create, description, fk_id_post, type_bp,
                              fk_id_sub_process)
        values (parid_bp, parname_bp, parfull_name_bp, coalesce(parpriority, 0), pardate_create, pardescription,
                parfk_id_post, coalesce(partype_bp, 0), parfk_id_sub_process);
        parreturn_cod := 0;
    end if;
end $$;

-- WriteBD.DeleteAttributeBO: the attributes of a block, from the table of its kind (tattrib_*, area D's). The kinds with
-- a fixed code: 1 operation, 2/3 decision, 4 input event, 5 timed input event, 6 output event, 7 timed output event,
-- 11/12 entry into and exit from a sub-process, 14/15 loop, 17 queue condition; a block of any other kind has its
-- attributes in one of the tables of the kinds without a fixed code (bunker, synchroniser, zero block, sub-process
-- block, intermediate event). The block itself stays.
create function dbo.valtavansp_delete_attrib_from_bd(parid_bo bigint, parkod_type_bo integer) returns void
language plpgsql as $$
begin
    case
        when parkod_type_bo = 1 then delete from dbo.tattrib_bo where id_bo = parid_bo;
        when parkod_type_bo in (2, 3) then delete from dbo.tattrib_if where id_bo = parid_bo;
        when parkod_type_bo = 4 then delete from dbo.tattrib_event_input where id_bo = parid_bo;
        when parkod_type_bo = 5 then delete from dbo.tattrib_event_time where id_bo = parid_bo;
        when parkod_type_bo = 6 then delete from dbo.tattrib_event_output where id_bo = parid_bo;
        when parkod_type_bo = 7 then delete from dbo.tattrib_event_out_time where id_bo = parid_bo;
        when parkod_type_bo = 11 then delete from dbo.tattrib_event_input_subprocess where id_bo = parid_bo;
        when parkod_type_bo = 12 then delete from dbo.tattrib_event_out_subprocess where id_bo = parid_bo;
        when parkod_type_bo in (14, 15) then delete from dbo.tattrib_loop where id_bo = parid_bo;
        when parkod_type_bo = 17 then delete from dbo.tattrib_if_queue where id_bo = parid_bo;
        else
            delete from dbo.tattrib_bunker where id_bo = parid_bo;
            delete from dbo.tattrib_sync where id_bo = parid_bo;
            delete from dbo.tattrib_zero_block where id_bo = parid_bo;
            delete from dbo.tattrib_subprocess where id_bo = parid_bo;
            delete from dbo.tattrib_event_middle where id_bo = parid_bo;
    end case;
end $$;

-- WriteBD.DeleteAttributeBO_SUBPROCESS: the same for a block of a procedure of a sub-process (its blocks and their
-- attributes are kept in the same tables)
create function dbo.valtavansp_delete_attrib_operation_subprocess(parid_bo bigint, parkod_type_bo integer) returns void
language sql as $$ select dbo.valtavansp_delete_attrib_from_bd(parid_bo, parkod_type_bo) $$;

-- WriteBD.DeleteSelectedProc (after the attributes of its blocks): the process with its blocks, their resources and
-- its connections.
create function dbo.valtavansp_delete_selected_proc(parid_bp bigint) returns void
language sql as $$
    delete from dbo.t_connect where fk_id_bp = parid_bp;
    delete from dbo.t_resource_operation where id_procedure = parid_bp;
    delete from dbo.t_bo where fk_id_bp = parid_bp;
    delete from dbo.t_bp where id_bp = parid_bp;
$$;

-- WriteBD.DeleteSelectedProcSubprocess: the same for a procedure of a sub-process (a main process stays).
create function dbo.valtavansp_delete_selected_proc_subprocess(parid_bp bigint) returns void
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_bp where id_bp = parid_bp and fk_id_sub_process is not null) then
        perform dbo.valtavansp_delete_selected_proc(parid_bp);
    end if;
end $$;

-- CLASS_MISC_FUNC.Get_priority_proc_by_IdProc: the priority of a process.
create function dbo.valtavansp_get_priority_proc(parid_proc bigint, out parpriority_proc integer)
language plpgsql as $$
begin
    select priority into parpriority_proc from dbo.t_bp where id_bp = parid_proc;
    if not found then
        raise exception 'Процесса с кодом % нет', parid_proc;
    end if;
end $$;

-- ReadBD.GET_LIST_BP: the processes of the main plan with their posts (roles).
create function dbo.valtavansp_get_list_bp()
returns table (name_bp varchar, name_post varchar, id_bp bigint)
language sql stable as $$
    select p.name_bp, coalesce(r.name_post, '')::varchar, p.id_bp
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post
    where p.fk_id_sub_process is null order by p.name_bp, p.id_bp
$$;

-- ReadBD.GET_LIST_BP_WITH_POST: the same with the post's id and the process's type.
create function dbo.valtavansp_get_list_bp_with_post()
returns table (name_bp varchar, id_bp bigint, name_post varchar, id_post bigint, type_bp integer)
language sql stable as $$
    select p.name_bp, p.id_bp, coalesce(r.name_post, '')::varchar, coalesce(p.fk_id_post, 0), p.type_bp
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post
    where p.fk_id_sub_process is null order by p.name_bp, p.id_bp
$$;

-- ReadBD.GET_LIST_BP_BY_POST: the processes of a post.
create function dbo.valtavansp_get_list_bp_by_post(parid_post bigint)
returns table (name_bp varchar, name_post varchar, id_bp bigint)
language sql stable as $$
    select p.name_bp, coalesce(r.name_post, '')::varchar, p.id_bp
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post
    where p.fk_id_post = parid_post and p.fk_id_sub_process is null order by p.name_bp, p.id_bp
$$;

-- ReadBD.GET_LIST_UNIT_PARTLY: the units of the organisation plan that a user selected (TSELECT).
create function dbo.valtavansp_get_list_unit_partly(parid_user bigint)
returns table (id_unit bigint)
language sql stable as $$
    select s.id_unit from dbo.t_select_unit s where s.id_user = parid_user order by s.id_unit
$$;

-- ReadBD.GET_LIST_BP_FOR_POST: the ids of the processes of a post.
create function dbo.valtavansp_get_list_bp_for_post(parid_post bigint)
returns table (id_bp bigint)
language sql stable as $$
    select p.id_bp from dbo.t_bp p
    where p.fk_id_post = parid_post and p.fk_id_sub_process is null order by p.id_bp
$$;

-- ReadBD.GetInformProcedure: the post (role) and the name of a process.
create function dbo.valtavansp_get_inform_proc(parid_bp bigint)
returns table (name_post varchar, name_bp varchar)
language sql stable as $$
    select coalesce(r.name_post, '')::varchar, p.name_bp
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post where p.id_bp = parid_bp
$$;

-- ReadBD.ReadRollProcForProcess: a process (thread) of the stored process plan 1 as MAKE_LIST_PROCESS writes it,
-- <vroot id type="process"> with its <leaf id type="procedure"/> elements.
create function dbo.valtavansp_get_process_by_id(parid_process varchar)
returns table (plan xml)
language sql stable as $$
    select x from dbo.t_plan p,
        unnest(xpath('/*/vroot[@id="' || replace(parid_process, '"', '') || '"]', p.plan)) x
    where p.kind_plan = 'PROCESS' and p.kod_plan = 1
    limit 1
$$;

-- ===== Start and finish events =====

-- ReadBD.GET_LIST_PROC_START_EVENT: (process, event, kind) for every start event of the main plan.
create function dbo.valtavansp_get_list_proc_start_event()
returns table (id_proc bigint, name_event varchar, kod_type_bo integer)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo from dbo.f_proc_events() e
    where e.direction = 'in' order by e.id_bp, e.id_bo
$$;

-- ReadBD.GET_LIST_PROC_START_EVENT_WITH_ID: the same with the id of the event's block.
create function dbo.valtavansp_get_list_proc_start_event_with_id()
returns table (id_proc bigint, name_event varchar, kod_type_bo integer, id_event bigint)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo, e.id_bo from dbo.f_proc_events() e
    where e.direction = 'in' order by e.id_bp, e.id_bo
$$;

-- ReadBD.GET_LIST_PROC_FIN_EVENT: (process, event, kind) for every finish event of the main plan.
create function dbo.valtavansp_get_list_proc_fin_event()
returns table (id_proc bigint, name_event varchar, kod_type_bo integer)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo from dbo.f_proc_events() e
    where e.direction = 'out' order by e.id_bp, e.id_bo
$$;

-- ReadBD.GET_LIST_PROC_FIN_EVENT_WITH_ID: the same with the id of the event's block.
create function dbo.valtavansp_get_list_proc_fin_event_with_id()
returns table (id_proc bigint, name_event varchar, kod_type_bo integer, id_event bigint)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo, e.id_bo from dbo.f_proc_events() e
    where e.direction = 'out' order by e.id_bp, e.id_bo
$$;

-- ReadBD.ReadHB_EVENT / ReadHB_EVENT_REVERSE: every event name of the start and finish lists once, keyed 0..n-1
-- (WriteBD.BUILD_PROCESS indexes its bit scales by these keys).
create function dbo.valtavansp_make_hb_event()
returns table (key_event integer, name_event varchar)
language sql stable as $$
    select (row_number() over (order by n.name_bo) - 1)::integer, n.name_bo
    from (select distinct e.name_bo from dbo.f_proc_events() e) n
$$;

-- ReadDB.GET_PARTLY_LIST_PROC_START_EVENT / _FIN_EVENT: the same lists for the processes of a user's selection
-- (TSELECT_PROC, rebuilt from the user's units by ReadBD.CREAT_PARTLY_LIST_PROC).
create function dbo.valtavansp_get_partly_list_proc_start_event(parid_user bigint)
returns table (id_proc bigint, name_event varchar, kod_type_bo integer)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo from dbo.f_proc_events() e
    join dbo.t_select_proc s on s.id_proc = e.id_bp and s.id_user = parid_user
    where e.direction = 'in' order by e.id_bp, e.id_bo
$$;

create function dbo.valtavansp_get_partly_list_proc_fin_event(parid_user bigint)
returns table (id_proc bigint, name_event varchar, kod_type_bo integer)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo from dbo.f_proc_events() e
    join dbo.t_select_proc s on s.id_proc = e.id_bp and s.id_user = parid_user
    where e.direction = 'out' order by e.id_bp, e.id_bo
$$;

-- Cl_RollBP.ReadRollBusinessProc: every process with a start and a finish event, one row a pair of them.
create function dbo.valtavansp_get_list_proc_with_event()
returns table (name_bp varchar, name_start_event varchar, name_fin_event varchar, id_bp bigint)
language sql stable as $$
    select p.name_bp, s.name_bo, f.name_bo, p.id_bp
    from dbo.t_bp p
    join dbo.f_proc_events() s on s.id_bp = p.id_bp and s.direction = 'in'
    join dbo.f_proc_events() f on f.id_bp = p.id_bp and f.direction = 'out'
    order by p.id_bp, s.id_bo, f.id_bo
$$;

-- ReadBD.READ_FIRST_BO: the first block of a process, its (first) start event.
create function dbo.valtavansp_read_first_bo(parid_bp bigint)
returns table (name_bo varchar, id_bo bigint)
language sql stable as $$
    select o.name_bo, o.id_bo from dbo.t_bo o
    where o.fk_id_bp = parid_bp and o.kod_type_bo in (4, 5, 11) order by o.id_bo limit 1
$$;

-- ReadBD.ReadRoll_ID_ID: the event blocks (kinds 4-7) of a process with their kinds.
create function dbo.valtavansp_get_match_type_bo(parfk_id_bp bigint)
returns table (id_bo bigint, kod_type_bo integer)
language sql stable as $$
    select o.id_bo, o.kod_type_bo from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp and o.kod_type_bo between 4 and 7 order by o.id_bo
$$;

-- ===== Blocks =====

-- ReadBD.ReadRoll_NOT_ACTIVE_BO: the blocks of a process that are no longer on its diagram, i.e. not among the
-- operations received from the editor (TOPERATION_RECEIVE), with their kinds.
create function dbo.valtavansp_get_list_not_active_bo(parfk_id_bp bigint)
returns table (id_bo bigint, kod_type_bo bigint)
language sql stable as $$
    select o.id_bo, o.kod_type_bo::bigint from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp
      and not exists (select 1 from dbo.t_operation_receive r where r.id_bo = o.id_bo and r.fk_id_bp = parfk_id_bp)
    order by o.id_bo
$$;

-- Cl_RollBO.ReadRollBO: the blocks of a process, by name.
create function dbo.valtavansp_read_roll_bo(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint)
language sql stable as $$
    select o.name_bo, o.id_bo from dbo.t_bo o where o.fk_id_bp = parfk_id_bp order by o.name_bo, o.id_bo
$$;

-- Cl_RollBO.ReadRollBO_SUBPROCESS: the blocks of a procedure of a sub-process, by name.
create function dbo.valtavansp_read_roll_bo_subprocess(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint)
language sql stable as $$
    select * from dbo.valtavansp_read_roll_bo(parfk_id_bp)
    where exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp and fk_id_sub_process is not null)
$$;

-- Cl_RollBO.ReadRollBO_ADD, CLASS_MISC_FUNC.ReadRollBO_AUX: the blocks of a process with kind and sign, in their order.
create function dbo.valtavansp_read_roll_bo_full(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint, kod_type_bo integer, sygn_y integer)
language sql stable as $$
    select o.name_bo, o.id_bo, o.kod_type_bo, coalesce(o.sygn_y, 0) from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp order by o.id_bo
$$;

-- Cl_RollBO.ReadRollBO_ADD_SUBPROCESS: the same for a procedure of a sub-process.
create function dbo.valtavansp_read_roll_bo_fullsubprocess(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint, kod_type_bo integer, sygn_y integer)
language sql stable as $$
    select * from dbo.valtavansp_read_roll_bo_full(parfk_id_bp)
    where exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp and fk_id_sub_process is not null)
$$;

-- WriteBD.DELETE_ATTR_FOR_BO: the blocks of a process with their kinds, whose attributes go before the process.
create function dbo.valtavansp_read_roll_bo_for_del(parfk_id_bp bigint)
returns table (id_bo bigint, kod_type_bo integer)
language sql stable as $$
    select o.id_bo, o.kod_type_bo from dbo.t_bo o where o.fk_id_bp = parfk_id_bp order by o.id_bo
$$;

-- WriteBD.DELETE_ATTR_FOR_BO_SUBPROCESS: the same for a procedure of a sub-process.
create function dbo.valtavansp_read_roll_bo_for_del_subprocess(parfk_id_bp bigint)
returns table (id_bo bigint, kod_type_bo integer)
language sql stable as $$
    select * from dbo.valtavansp_read_roll_bo_for_del(parfk_id_bp)
    where exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp and fk_id_sub_process is not null)
$$;

-- ReadRollBO_TYPE_1: the operations of a process.
create function dbo.valtavansp_read_roll_bo_type_1(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint)
language sql stable as $$
    select o.name_bo, o.id_bo from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp and o.kod_type_bo = 1 order by o.name_bo, o.id_bo
$$;

-- ReadRollBO_TYPE_2_3: the decisions of a process.
create function dbo.valtavansp_read_roll_bo_type_2_3(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint)
language sql stable as $$
    select o.name_bo, o.id_bo from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp and o.kod_type_bo in (2, 3) order by o.name_bo, o.id_bo
$$;

-- ReadRollBO_TYPE_6_7: the output events of a process with their kinds.
create function dbo.valtavansp_read_roll_bo_type_6_7(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint, kod_type_bo integer)
language sql stable as $$
    select o.name_bo, o.id_bo, o.kod_type_bo from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp and o.kod_type_bo in (6, 7) order by o.name_bo, o.id_bo
$$;

-- ReadBD.GetDataProcedure: the blocks of a diagram (id, name, kind, left, top, sign).
create function dbo.valtavansp_read_data_procedure(parid_bp bigint)
returns table (id_bo bigint, name_bo varchar, kod_type_bo integer, pos_left integer, pos_top integer, sygn_y integer)
language sql stable as $$
    select o.id_bo, o.name_bo, o.kod_type_bo, coalesce(o.pos_left, 0), coalesce(o.pos_top, 0), coalesce(o.sygn_y, 0)
    from dbo.t_bo o where o.fk_id_bp = parid_bp order by o.id_bo
$$;

-- ReadBD.GetDataConnection, CLASS_MISC_FUNC.GetConnectionOperation: the connections of a diagram.
create function dbo.valtavansp_read_data_connection(parid_bp bigint)
returns table (id_connect bigint, type_connect integer, id_start_bo bigint, id_fin_bo bigint, tag_y_n integer,
               data_figures varchar)
language sql stable as $$
    select c.id_connect, coalesce(c.type_connect, 0), c.id_start_bo, c.id_fin_bo, coalesce(c.tag_y_n, 0),
           coalesce(c.data_figures, '')::varchar
    from dbo.t_connect c where c.fk_id_bp = parid_bp order by c.id_connect
$$;

-- ReadBD.StringListOperation: the blocks of the main plan whose names hold a word (any case):
-- name, kind, process, id.
create function dbo.valtavansp_get_list_bo_by_char(parslovo varchar)
returns table (name_bo varchar, kod_type_bo varchar, name_bp varchar, id_bo bigint)
language sql stable as $$
    select o.name_bo, o.kod_type_bo::varchar, p.name_bp, o.id_bo
    from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
    where p.fk_id_sub_process is null and strpos(lower(o.name_bo), lower(parslovo)) > 0
    order by o.name_bo, o.id_bo
$$;

-- WriteBD.DELETE_OPERATION_FROM_TOPERATION: a block with its connections and resources.
create function dbo.valtavansp_delete_operation_from_toperation(parid_bo bigint) returns void
language sql as $$
    delete from dbo.t_connect where id_start_bo = parid_bo or id_fin_bo = parid_bo;
    delete from dbo.t_resource_operation where id_operation = parid_bo;
    delete from dbo.t_bo where id_bo = parid_bo;
$$;

-- WriteBD.DELETE_CONNECT: every connection of a process (before they are written anew).
create function dbo.valtavansp_delete_connect(parfk_id_bp bigint) returns void
language sql as $$ delete from dbo.t_connect where fk_id_bp = parfk_id_bp $$;

-- ===== The program's journal, states of posts, firms =====

-- WriteBD.INSERT_JOURNAL
create function dbo.valtavansp_insert_journal(parrecord varchar) returns void
language sql as $$ insert into dbo.t_journal (record) values (parrecord) $$;

-- WriteBD.INSERT_STATE: RETURN_COD 0 written, 1 the state is there already, 3 bad data (no name).
create function dbo.valtavansp_insert_state(paridstate bigint, parnamestate varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if coalesce(trim(parnamestate), '') = '' then
        parreturn_cod := 3;
    elsif exists (select 1 from dbo.t_state where id_state = paridstate) then
        parreturn_cod := 1;
    else
        insert into dbo.t_state (id_state, name_state) values (paridstate, parnamestate);
        parreturn_cod := 0;
    end if;
end $$;

-- WriteBD.UPDATE_STATE: RETURN_COD 0 renamed, 2 not written (no such state), 3 bad data (no name).
create function dbo.valtavansp_update_state(paridstate bigint, parnamestate varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if coalesce(trim(parnamestate), '') = '' then
        parreturn_cod := 3;
        return;
    end if;
    update dbo.t_state set name_state = parnamestate where id_state = paridstate;
    parreturn_cod := case when found then 0 else 2 end;
end $$;

-- WriteBD.DELETE_STATE: RETURN_COD 0 deleted, 2 no such state.
create function dbo.valtavansp_delete_state(paridstate bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_state where id_state = paridstate;
    parreturn_cod := case when found then 0 else 2 end;
end $$;

-- ReadBD.ReadRollFirmForCombobox: the firms by name.
create function dbo.valtavansp_read_list_firm_common()
returns table (name_firm varchar, id_firm integer)
language sql stable as $$ select f.name_firm, f.id_firm from dbo.t_firm f order by f.name_firm, f.id_firm $$;

-- ===== Staff and users =====

-- WriteBD.DISMISS_EMPLOYEE: the order and date of dismissal are set, the employee's row stays.
create function dbo.valtavansp_dismiss_employee(
    parid_employee bigint, parfk_id_doc_base bigint, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_employee set fk_id_doc_base_miss = parfk_id_doc_base, date_miss = pardate_create
    where id_employee = parid_employee;
    if not found then
        raise exception 'Сотрудника с кодом % нет', parid_employee;
    end if;
    parreturn_cod := 0;
end $$;

-- WriteBD.DELETE_UNIT_FROM_BD
create function dbo.valtavansp_delete_department_from_bd(parid_department bigint) returns void
language sql as $$ delete from dbo.t_department where id_department = parid_department $$;

-- WriteBD.DELETE_POST_FROM_BD
create function dbo.valtavansp_delete_post_from_bd(parid_post bigint) returns void
language sql as $$ delete from dbo.t_post where id_post = parid_post $$;

-- WriteBD.DELETE_ORDER_FROM_BD
create function dbo.valtavansp_delete_order_from_bd(parid_order bigint) returns void
language sql as $$ delete from dbo.t_order where id_order = parid_order $$;

-- WriteBD.BLOCKING_USER_FROM_BD: the user's password becomes "блок". RETURN_COD 0 done, 1 no such user.
create function dbo.valtavansp_blocking_user(parid_user bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_user set password_user = 'блок' where id_user = parid_user;
    parreturn_cod := case when found then 0 else 1 end;
end $$;
