-- Sub-processes (area F): the catalogue (t_subprocess), the diagrams of their procedures (t_bp rows with
-- fk_id_sub_process, their t_bo blocks and t_connect connections), the register of their start and finish events
-- (t_subprocess_event), the lists that the layered graph builders read, lookups, searches, and the events of a
-- process on the graph of a modelling run.
-- Writers: RETURN_COD 0 written, 1 there already, 2 the name is taken, 3 bad data, 4 no such sub-process or procedure.
-- A procedure calls a sub-process through its entry event (kind 11) named "<sub-process name><->event".

-- ===== helpers =====

-- the procedure of a sub-process (NULL for a procedure of the main plan or one that is not there)
create function dbo.f_subprocess_of_proc(parid_bp bigint) returns bigint
language sql stable as $$ select p.fk_id_sub_process from dbo.t_bp p where p.id_bp = parid_bp $$;

-- the sub-process that a procedure calls: the one that its first entry event (kind 11, "<sub-process><->event") names;
-- NULL when it has no entry event. The name is not checked against the catalogue here: a graph that shows such a call
-- is built all the same, and the call is refused where the sub-process is looked up (GET_ID_SUBPROCESS_BY_NAME).
create function dbo.f_subprocess_called(parid_bp bigint) returns varchar
language sql stable as $$
    select trim(split_part(o.name_bo, '<->', 1))::varchar from dbo.t_bo o
    where o.fk_id_bp = parid_bp and o.kod_type_bo = 11 order by o.id_bo limit 1
$$;

-- the start ('in': kinds 4, 5, 11) and finish ('out': kinds 6, 7, 12) events of the procedures of one sub-process
create function dbo.f_subprocess_events(parid_sub_process bigint)
returns table (id_bp bigint, id_bo bigint, name_bo varchar, kod_type_bo integer, direction varchar)
language sql stable as $$
    select o.fk_id_bp, o.id_bo, o.name_bo, o.kod_type_bo,
           (case when o.kod_type_bo in (4, 5, 11) then 'in' else 'out' end)::varchar
    from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
    where p.fk_id_sub_process = parid_sub_process and o.kod_type_bo in (4, 5, 6, 7, 11, 12)
$$;

-- ===== The catalogue (Cl_SUBPROCESS) =====

-- INSERT_SUBPROCESS: RETURN_COD 0 written, 1 the sub-process is there already, 2 another sub-process has the name,
-- 3 bad data (no name, or a name with "<->", which an entry event could not name)
create function dbo.valtavansp_insert_subprocess(parid_sub_process bigint, parname_sub_process varchar,
    out parreturn_cod integer)
language plpgsql as $$
begin
    if coalesce(trim(parname_sub_process), '') = '' or strpos(parname_sub_process, '<->') > 0 then
        parreturn_cod := 3;
    elsif exists (select 1 from dbo.t_subprocess where id_sub_process = parid_sub_process) then
        parreturn_cod := 1;
    elsif exists (select 1 from dbo.t_subprocess where name_sub_process = trim(parname_sub_process)) then
        parreturn_cod := 2;
    else
        insert into dbo.t_subprocess (id_sub_process, name_sub_process) values (parid_sub_process, trim(parname_sub_process));
        parreturn_cod := 0;
    end if;
end $$;

-- ReadRollSubProcessForCombobox, GetListSubProcessForTable / ForExchange: the sub-processes (name, id) by name
create function dbo.valtavansp_read_roll_subprocess()
returns table (name_sub_process varchar, id_sub_process bigint)
language sql stable as $$
    select s.name_sub_process, s.id_sub_process from dbo.t_subprocess s order by s.name_sub_process, s.id_sub_process
$$;

-- GetListProcedureSubProcessForPageBP: the procedures of sub-processes of a post (procedure, sub-process)
create function dbo.valtavansp_read_roll_subprocess_for_page_bp(parid_post bigint)
returns table (name_bp varchar, name_sub_process varchar)
language sql stable as $$
    select p.name_bp, s.name_sub_process
    from dbo.t_bp p join dbo.t_subprocess s on s.id_sub_process = p.fk_id_sub_process
    where p.fk_id_post = parid_post order by s.name_sub_process, p.name_bp, p.id_bp
$$;

-- GET_LIST_BP_FOR_SUBPROCESS: the procedures of a sub-process (name, id)
create function dbo.valtavansp_get_list_bp_by_subprocess(parid_subprocess bigint)
returns table (name_bp varchar, id_bp bigint)
language sql stable as $$
    select p.name_bp, p.id_bp from dbo.t_bp p where p.fk_id_sub_process = parid_subprocess order by p.name_bp, p.id_bp
$$;

-- GET_ID_SUBPROCESS_FOR_PROCEDURE: the sub-process of a procedure, 0 for a procedure of the main plan
create function dbo.valtavansp_get_id_subprocess_for_procedure(parid_proc bigint, out parid_subprocess bigint)
language plpgsql as $$
begin
    select coalesce(p.fk_id_sub_process, 0) into parid_subprocess from dbo.t_bp p where p.id_bp = parid_proc;
    if not found then
        raise exception 'Процедуры с кодом % нет', parid_proc;
    end if;
end $$;

-- DELETE_SUBPROCESS_FOR_ID (after its procedures): the catalogue entry with its register of start and finish events
create function dbo.valtavansp_delete_subprocess(parid_sub_process bigint) returns void
language sql as $$ delete from dbo.t_subprocess where id_sub_process = parid_sub_process $$;

-- ===== Diagrams of the procedures of a sub-process =====

-- GetDataProcedureSubprocess: the blocks of a procedure of a sub-process (id, name, kind, left, top, sign)
create function dbo.valtavansp_read_data_procedure_subprocess(parid_bp bigint)
returns table (id_bo bigint, name_bo varchar, kod_type_bo integer, pos_left integer, pos_top integer, sygn_y integer)
language sql stable as $$
    select * from dbo.valtavansp_read_data_procedure(parid_bp) where dbo.f_subprocess_of_proc(parid_bp) is not null
$$;

-- GetDataConnectionSubprocess: its connections
create function dbo.valtavansp_read_data_connection_subprocess(parid_bp bigint)
returns table (id_connect bigint, type_connect integer, id_start_bo bigint, id_fin_bo bigint, tag_y_n integer,
               data_figures varchar)
language sql stable as $$
    select * from dbo.valtavansp_read_data_connection(parid_bp) where dbo.f_subprocess_of_proc(parid_bp) is not null
$$;

-- GET_KOD_TYPE_BO_SUBP: the kind of a block of a procedure of a sub-process, 0 when there is none
create function dbo.valtavansp_get_kod_type_bo_subprocess(parid_bo bigint, out parreturn_type_bo integer)
language sql stable as $$
    select coalesce((select o.kod_type_bo from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
                     where o.id_bo = parid_bo and p.fk_id_sub_process is not null), 0)
$$;

-- INSERT_BO_PROC_SUBPROCESS: a block of a procedure of a sub-process.
-- RETURN_COD 0 written, 1 the block is there already, 4 no such procedure of a sub-process.
create function dbo.valtavansp_insert_bo_proc_subprocess(
    parid_bo bigint, parfk_id_bp bigint, parname_bo varchar, parkod_type_bo integer, parpos_left integer,
    parpos_top integer, parsygn_y integer, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    if dbo.f_subprocess_of_proc(parfk_id_bp) is null and not exists (select 1 from dbo.t_bo where id_bo = parid_bo) then
        parreturn_cod := 4;
    else
        parreturn_cod := dbo.valtavansp_insert_bo(parid_bo, parfk_id_bp, parname_bo, parkod_type_bo, parpos_left, parpos_top,
                                                  parsygn_y, pardate_create);
    end if;
end $$;

-- DELETE_BO_FOR_SUBPROCESS: the blocks of a procedure of a sub-process (before they are written anew)
create function dbo.valtavansp_delete_bo_for_subprocess(parfk_id_bp bigint) returns void
language sql as $$
    delete from dbo.t_bo o using dbo.t_bp p
    where o.fk_id_bp = parfk_id_bp and p.id_bp = o.fk_id_bp and p.fk_id_sub_process is not null
$$;

-- INSERT_CONNECT_FOR_SUBPROCESS: an arrow between two blocks of a procedure of a sub-process.
-- RETURN_COD 0 written, 1 the connection is there already, 4 bad data (not a procedure of a sub-process, or a block
-- that is not one of the procedure's).
create function dbo.valtavansp_insert_connect_for_subprocess(
    parid_connect bigint, parfk_id_bp bigint, partype_connect integer, parid_start_bo bigint, parid_fin_bo bigint,
    partag_y_n integer, pardata_figures varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if dbo.f_subprocess_of_proc(parfk_id_bp) is null
       and not exists (select 1 from dbo.t_connect where id_connect = parid_connect) then
        parreturn_cod := 4;
    else
        parreturn_cod := dbo.valtavansp_insert_connect(parid_connect, parfk_id_bp, partype_connect, parid_start_bo,
                                                       parid_fin_bo, partag_y_n, pardata_figures);
    end if;
end $$;

-- DELETE_CONNECT_PROC_FOR_SUB_PROCESS: the connections of a procedure of a sub-process
create function dbo.valtavansp_delete_connect_for_subprocess(parfk_id_bp bigint) returns void
language sql as $$
    delete from dbo.t_connect c using dbo.t_bp p
    where c.fk_id_bp = parfk_id_bp and p.id_bp = c.fk_id_bp and p.fk_id_sub_process is not null
$$;

-- ===== Start and finish events of a sub-process (Cl_SUBPROCESS_DOP, Cl_MAKE_GRAPH_WITH_SUBPROCESS) =====

-- DELETE_START_FIN_EVENT_SUBPROCESS: the register of a sub-process emptied
create function dbo.valtavansp_deleteeventforsubprocess(parid_subprocess bigint) returns void
language sql as $$ delete from dbo.t_subprocess_event where id_sub_process = parid_subprocess $$;

-- INSERT_START_FIN_EVENT_FOR_SUBPROCESS: a start (4) or finish (6) event of a sub-process. RETURN_COD 0 written,
-- 1 the event is there already, 3 bad data (another type, no name), 4 no such sub-process, or the block is not one of
-- its procedures'.
create function dbo.valtavansp_insert_start_fin_event_for_subprocess(parid_subprocess bigint, parid_bo bigint,
    partype_bo integer, parname_bo varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if partype_bo is null or partype_bo not in (4, 6) or coalesce(trim(parname_bo), '') = '' then
        parreturn_cod := 3;
    elsif not exists (select 1 from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
                      where o.id_bo = parid_bo and p.fk_id_sub_process = parid_subprocess) then
        parreturn_cod := 4;
    elsif exists (select 1 from dbo.t_subprocess_event where id_sub_process = parid_subprocess and id_bo = parid_bo) then
        parreturn_cod := 1;
    else
        insert into dbo.t_subprocess_event (id_sub_process, id_bo, type_bo, name_bo)
        values (parid_subprocess, parid_bo, partype_bo, parname_bo);
        parreturn_cod := 0;
    end if;
end $$;

-- the first registered start event of a sub-process
create function dbo.f_subprocess_start_event(parid_sub_process bigint)
returns table (id_bo bigint, name_bo varchar)
language sql stable as $$
    select e.id_bo, e.name_bo from dbo.t_subprocess_event e
    where e.id_sub_process = parid_sub_process and e.type_bo = 4 order by e.id_aux limit 1
$$;

-- GET_ID_START_EVENT_FOR_SUBPROCESS: the block of the start event of a sub-process
create function dbo.valtavansp_get_id_start_event_for_subprocess(parfk_id_subprocess bigint,
    out parid_start_event bigint)
language plpgsql as $$
begin
    select e.id_bo into parid_start_event from dbo.f_subprocess_start_event(parfk_id_subprocess) e;
    if not found then
        raise exception 'У подпроцесса % нет стартового события', parfk_id_subprocess;
    end if;
end $$;

-- GetStartNameEventForSubprocess_by_dblclick: the name of the start event of a sub-process
create function dbo.valtavansp_get_name_event_by_id_event_for_subprocess_dbl(parfk_id_subprocess bigint,
    out parname_event varchar)
language plpgsql as $$
begin
    select e.name_bo into parname_event from dbo.f_subprocess_start_event(parfk_id_subprocess) e;
    if not found then
        raise exception 'У подпроцесса % нет стартового события', parfk_id_subprocess;
    end if;
end $$;

-- ReadRollEventSubprocess: the start and finish events of a sub-process named (name, type 4 or 6), each name of a
-- type once (one event may start several procedures), in their order
create function dbo.valtavansp_get_list_event_for_subprocess(parname_subprocess varchar)
returns table (name_bo varchar, type_bo integer)
language sql stable as $$
    select e.name_bo, e.type_bo from dbo.t_subprocess_event e
    join dbo.t_subprocess s on s.id_sub_process = e.id_sub_process
    where s.name_sub_process = trim(parname_subprocess)
    group by e.name_bo, e.type_bo order by min(e.id_aux)
$$;

-- string_GET_LIST_EVENT_INPUT_SP / _OUTPUT_SP: the start / finish events of every sub-process (name, id as text)
create function dbo.get_list_event_input_sp()
returns table (name_bo varchar, id_bo varchar)
language sql stable as $$
    select e.name_bo, e.id_bo::varchar from dbo.t_subprocess_event e where e.type_bo = 4 order by e.name_bo, e.id_aux
$$;

create function dbo.get_list_event_output_sp()
returns table (name_bo varchar, id_bo varchar)
language sql stable as $$
    select e.name_bo, e.id_bo::varchar from dbo.t_subprocess_event e where e.type_bo = 6 order by e.name_bo, e.id_aux
$$;

-- GetStartNameEventForSubprocess: the start event (the first of kind 4 or 5) of a procedure of a sub-process
create function dbo.valtavansp_get_name_event_by_id_proc_for_subprocess(parfk_id_bp bigint, out parname_event varchar)
language plpgsql as $$
begin
    if dbo.f_subprocess_of_proc(parfk_id_bp) is null then
        raise exception 'Процедуры подпроцесса с кодом % нет', parfk_id_bp;
    end if;
    select o.name_bo into parname_event from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp and o.kod_type_bo in (4, 5) order by o.id_bo limit 1;
    if not found then
        raise exception 'У процедуры % нет стартового события', parfk_id_bp;
    end if;
end $$;

-- ===== Names and ids =====

-- GetNameSubprocess
create function dbo.valtavansp_get_name_subprocess_by_id(parid_sub_process bigint, out parname_sub_process varchar)
language plpgsql as $$
begin
    select s.name_sub_process into parname_sub_process from dbo.t_subprocess s where s.id_sub_process = parid_sub_process;
    if not found then
        raise exception 'Подпроцесса с кодом % нет', parid_sub_process;
    end if;
end $$;

-- GET_ID_SUBPROCESS_BY_NAME
create function dbo.valtavansp_get_id_subprocess_by_name(parname_subprocess varchar, out parid_subprocess bigint)
language plpgsql as $$
begin
    select s.id_sub_process into parid_subprocess from dbo.t_subprocess s where s.name_sub_process = trim(parname_subprocess);
    if not found then
        raise exception 'Подпроцесса «%» нет', parname_subprocess;
    end if;
end $$;

-- GET_NAME_SUBPROCESS_BY_ID_PROC: the sub-process that a procedure (of the main plan or of a sub-process) calls
create function dbo.valtavansp_get_name_subprocess_by_id_proc(parfk_id_bp bigint, out parname_subprocess varchar)
language plpgsql as $$
begin
    parname_subprocess := dbo.f_subprocess_called(parfk_id_bp);
    if parname_subprocess is null then
        raise exception 'Процедура % не вызывает подпроцесс (нет события входа в подпроцесс)', parfk_id_bp;
    end if;
end $$;

-- GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS: the same for a process of the main plan only
create function dbo.valtavansp_get_name_subprocess_by_id_proc_from_main_process(parfk_id_bp bigint,
    out parname_subprocess varchar)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp and fk_id_sub_process is null) then
        raise exception 'Процесса основного плана с кодом % нет', parfk_id_bp;
    end if;
    parname_subprocess := dbo.valtavansp_get_name_subprocess_by_id_proc(parfk_id_bp);
end $$;

-- ===== Row lists of a sub-process for its layered graph =====

-- GET_LIST_BP_WITH_POST_FOR_SUBPROCESS: its procedures with their posts and types
create function dbo.valtavansp_get_list_bp_with_post_for_subprocess(parfk_id_sub_process bigint)
returns table (name_bp varchar, id_bp bigint, name_post varchar, id_post bigint, type_bp integer)
language sql stable as $$
    select p.name_bp, p.id_bp, coalesce(r.name_post, '')::varchar, coalesce(p.fk_id_post, 0), p.type_bp
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post
    where p.fk_id_sub_process = parfk_id_sub_process order by p.name_bp, p.id_bp
$$;

-- GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS: (procedure, event, kind, event's block) of its start events
create function dbo.valtavansp_get_list_proc_start_event_with_id_for_subprocess(parid_subprocess bigint)
returns table (id_proc bigint, name_event varchar, kod_type_bo integer, id_event bigint)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo, e.id_bo from dbo.f_subprocess_events(parid_subprocess) e
    where e.direction = 'in' order by e.id_bp, e.id_bo
$$;

-- GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS: the same of its finish events
create function dbo.valtavansp_get_list_proc_fin_event_with_id_for_subprocess(parid_subprocess bigint)
returns table (id_proc bigint, name_event varchar, kod_type_bo integer, id_event bigint)
language sql stable as $$
    select e.id_bp, e.name_bo, e.kod_type_bo, e.id_bo from dbo.f_subprocess_events(parid_subprocess) e
    where e.direction = 'out' order by e.id_bp, e.id_bo
$$;

-- ===== Searches by a word (any case): name, kind, procedure, id =====

-- StringListOperationSubprocess: the blocks of the procedures of sub-processes
create function dbo.valtavansp_get_list_bo_by_char_for_subprocess(parslovo varchar)
returns table (name_bo varchar, kod_type_bo varchar, name_bp varchar, id_bo bigint)
language sql stable as $$
    select o.name_bo, o.kod_type_bo::varchar, p.name_bp, o.id_bo
    from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
    where p.fk_id_sub_process is not null and strpos(lower(o.name_bo), lower(parslovo)) > 0
    order by o.name_bo, o.id_bo
$$;

-- StringListEventOutMainProcess: the finish events of the main plan
create function dbo.valtavansp_get_list_event_out_by_char(parslovo varchar)
returns table (name_bo varchar, kod_type_bo varchar, name_bp varchar, id_bo bigint)
language sql stable as $$
    select e.name_bo, e.kod_type_bo::varchar, p.name_bp, e.id_bo
    from dbo.f_proc_events() e join dbo.t_bp p on p.id_bp = e.id_bp
    where e.direction = 'out' and strpos(lower(e.name_bo), lower(parslovo)) > 0 order by e.name_bo, e.id_bo
$$;

-- StringListEventInMainProcess: the start events of the main plan
create function dbo.valtavansp_get_list_event_in_by_char(parslovo varchar)
returns table (name_bo varchar, kod_type_bo varchar, name_bp varchar, id_bo bigint)
language sql stable as $$
    select e.name_bo, e.kod_type_bo::varchar, p.name_bp, e.id_bo
    from dbo.f_proc_events() e join dbo.t_bp p on p.id_bp = e.id_bp
    where e.direction = 'in' and strpos(lower(e.name_bo), lower(parslovo)) > 0 order by e.name_bo, e.id_bo
$$;

-- ===== Procedures of sub-processes: attributes, post, belonging =====

-- StringParamProcedureSubprocess: NAME_BP, FULL_NAME_BP, PRIORITY, BP_BEGIN (its creation), OTV_DEP_FIO (the post
-- that answers for it), PRIZ_NPA (NULL: no job writes such a mark); no row for a procedure that is not one of a
-- sub-process
create function dbo.valtavansp_get_parameter_bp_subprocess(parid_bp bigint)
returns table (name_bp varchar, full_name_bp varchar, priority integer, bp_begin timestamp, otv_dep_fio varchar,
               priz_npa integer)
language sql stable as $$
    select p.name_bp, p.full_name_bp, p.priority, p.date_create, r.name_post, null::integer
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post
    where p.id_bp = parid_bp and p.fk_id_sub_process is not null
$$;

-- RewriteAttrProcSubprocess: names, priority, description and type. RETURN_COD 0 written, 1 no such procedure of a
-- sub-process.
create function dbo.valtavansp_rewrite_attr_proc_subprocess(parid_bp bigint, parname_bp varchar,
    parfull_name_bp varchar, parpriority integer, pardescription varchar, partype_bp integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_bp set name_bp = parname_bp, full_name_bp = parfull_name_bp, priority = coalesce(parpriority, 0),
                        description = pardescription, type_bp = coalesce(partype_bp, 0)
    where id_bp = parid_bp and fk_id_sub_process is not null;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- VIB_INFO_POST_PROC: the post of a procedure of a sub-process (name, id); no row for another procedure
create function dbo.valtavansp_get_inform_post_for_proc_subprocess(parid_proc_subprocess bigint)
returns table (name_post varchar, id_post bigint)
language sql stable as $$
    select coalesce(r.name_post, '')::varchar, coalesce(p.fk_id_post, 0)
    from dbo.t_bp p left join dbo.t_post r on r.id_post = p.fk_id_post
    where p.id_bp = parid_proc_subprocess and p.fk_id_sub_process is not null
$$;

-- UPDATE_BELONG_PROC_SUBPROCESS: a procedure handed to a sub-process. RETURN_COD 0 done, 1 no such procedure,
-- 4 no such sub-process.
create function dbo.valtavansp_update_belong_proc_subprocess(paridproc bigint, paridsubprocess bigint,
    out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_subprocess where id_sub_process = paridsubprocess) then
        parreturn_cod := 4;
        return;
    end if;
    update dbo.t_bp set fk_id_sub_process = paridsubprocess where id_bp = paridproc;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- ===== Modelling runs: the graph of a run, the list of processes of a run =====

-- the events of a process on the graph of a run (t_modeling_head.plan_process_model: layer/event Name idp type h_kod)
create function dbo.f_events_of_proc_on_graf(parid_run varchar, parid_proc bigint, partype varchar)
returns table (name_event varchar, h_kod integer)
language sql stable as $$
    select distinct x.name_event, x.h_kod
    from dbo.t_modeling_head h,
         xmltable('//event' passing h.plan_process_model
                  columns name_event varchar path '@Name', idp bigint path '@idp', type varchar path '@type',
                          h_kod integer path '@h_kod') x
    where h.date_time = parid_run and x.idp = parid_proc and x.type = partype
    order by x.h_kod, x.name_event
$$;

-- ListInputEventProcOnGraf / ListOutputEventProcOnGraf: the input / output events of a process on the graph of a
-- run, with their numbers (h_kod) on the graph
create function dbo.get_list_input_event_for_proc_on_graf(parid_run varchar, parid_proc_on_graf bigint)
returns table (name_event varchar, h_kod integer)
language sql stable as $$ select * from dbo.f_events_of_proc_on_graf(parid_run, parid_proc_on_graf, 'in') $$;

create function dbo.get_list_output_event_for_proc_on_graf(parid_run varchar, parid_proc_on_graf bigint)
returns table (name_event varchar, h_kod integer)
language sql stable as $$ select * from dbo.f_events_of_proc_on_graf(parid_run, parid_proc_on_graf, 'out') $$;

-- Cl_MODEL_DATA_TABLE_FOR_SUM_PARAM.INSERT_MODELING_TableListProcRun: the processes of a table-valued parameter
-- added to the work list of a run; the rows written, read back
create function dbo.insertprocrun(procrun dbo.procruntype[])
returns table (id_proc bigint, h_kod integer)
language sql as $$
    insert into dbo.t_list_proc_run (id_proc, h_kod)
    select r.id_proc, r.h_kod from unnest(procrun) with ordinality r(id_proc, h_kod, n) order by r.n
    returning t_list_proc_run.id_proc, t_list_proc_run.h_kod
$$;

-- FIND_PROC_FOR_TOKEN_FINISH_EVENT_NEW: the processes of the main plan that the tokens which reached an end event in a
-- run went through on their way there (the rows of the run, t_modeling_data of area H: the end event happened, kind
-- '6'). A process that calls a sub-process stands for it (the caller expands it from the catalogue); the procedures of
-- sub-processes are not listed.
create function dbo.valtavansp_get_list_proc_for_list_token_on_finish_new(parid_run varchar, parid_event_finish bigint)
returns table (id_proc bigint)
language sql stable as $$
    select distinct d.id_proc
    from dbo.t_modeling_data d
    join (select f.h_kod, min(f.id_aux) as id_aux_out from dbo.t_modeling_data f
          where f.date_time = parid_run and f.kind_event = '6' and f.id_event = parid_event_finish
          group by f.h_kod) t on t.h_kod = d.h_kod and d.id_aux <= t.id_aux_out
    join dbo.t_bp p on p.id_bp = d.id_proc and p.fk_id_sub_process is null
    where d.date_time = parid_run
    order by d.id_proc
$$;

-- FIND_PROC_FOR_TOKEN_FINISH_EVENT: the same among the processes of a list (ProcRunType)
create function dbo.valtavansp_get_list_proc_for_list_token_on_finish(parid_run varchar, parid_event_finish bigint,
    procrun dbo.procruntype[])
returns table (id_proc bigint)
language sql stable as $$
    select t.id_proc from dbo.valtavansp_get_list_proc_for_list_token_on_finish_new(parid_run, parid_event_finish) t
    where t.id_proc in (select r.id_proc from unnest(procrun) r)
$$;
