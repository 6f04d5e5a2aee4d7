-- The simulator (modelling runs): the rows of a run (t_modeling_post, t_modeling_data, t_modeling_time_line, under the
-- head t_modeling_head of 20_org_plan.sql), their readers, the run's status and deletion, the bunker and output-event
-- attributes that the simulator reads, and the counters of parameter blocks (AGSP_*). The run's key is DATE_TIME
-- (ID_RUN) "yyyyMMdd_HHmmss".

-- ===== The rows of a run (GALDAZA/WriteBD.cs) =====

-- a run's head must be written before its rows
create function dbo.f_check_run(pardate_time varchar) returns void
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_modeling_head where date_time = pardate_time) then
        raise exception 'Прогона моделирования % нет', pardate_time;
    end if;
end $$;

-- INSERT_MODELING_POST_FOR_RUN: a centre (post) of the run with its workplaces; refuses a run with no head and a post
-- that the run has already
create function dbo.valtavansp_insert_modeling_post_for_run(
    pardate_time varchar, parfk_id_post bigint, parshort_name_post varchar, parnumber_vacancy integer,
    out parreturn_cod integer)
language plpgsql as $$
begin
    perform dbo.f_check_run(pardate_time);
    if exists (select 1 from dbo.t_modeling_post where date_time = pardate_time and fk_id_post = parfk_id_post) then
        raise exception 'Должность % в прогоне % уже есть', parfk_id_post, pardate_time;
    end if;
    insert into dbo.t_modeling_post (date_time, fk_id_post, short_name_post, number_vacancy)
    values (pardate_time, parfk_id_post, parshort_name_post, parnumber_vacancy);
    parreturn_cod := 0;
end $$;

-- INSERT_MODELING_DATA: a step of a token (t_modeling_data says what KIND_EVENT means); refuses a run with no head
create function dbo.valtavansp_insert_modeling_data(
    pardate_time varchar, parid_role bigint, parname_role varchar, paritem_res integer, parname_proc varchar,
    parid_proc bigint, parname_event varchar, parid_event bigint, parh_kod integer, parint_time integer,
    parkind_event varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    perform dbo.f_check_run(pardate_time);
    insert into dbo.t_modeling_data (date_time, id_role, name_role, item_res, name_proc, id_proc, name_event, id_event,
                                     h_kod, int_time, kind_event)
    values (pardate_time, parid_role, parname_role, paritem_res, parname_proc, parid_proc, parname_event, parid_event,
            parh_kod, parint_time, parkind_event);
    parreturn_cod := 0;
end $$;

-- INSERT_MODELING_TIME_LINE: the state of a centre after a change, with its queue as XML; refuses a run with no head
create function dbo.valtavansp_insert_modeling_time_line(
    pardate_time varchar, partime_point integer, parid_role bigint, parbusy_res integer, parevent_tail integer,
    parxml_queue text, out parreturn_cod integer)
language plpgsql as $$
begin
    perform dbo.f_check_run(pardate_time);
    insert into dbo.t_modeling_time_line (date_time, time_point, id_role, busy_res, event_tail, xml_queue)
    values (pardate_time, partime_point, parid_role, parbusy_res, parevent_tail, xmlparse(document parxml_queue));
    parreturn_cod := 0;
end $$;

-- ===== The run's head: status, list, readers, deletion =====

-- Cl_NEW_RUN.UPDATE_MARK_RUN_IN_MODELING_HEAD: the run's status (2 running, 1 done, 3 failed).
-- RETURN_COD 0 marked, 1 no such run.
create function dbo.valtavansp_update_mark_run_in_modeling_head(
    pardate_time varchar, parmark_run integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_modeling_head set mark_run = parmark_run where date_time = pardate_time;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- Cl_ROLL_MODELING.ReadRollRunModel: the runs, by their key (name) with their id
create function dbo.valtavansp_read_roll_run_model() returns table (name_run text, id_modeling bigint)
language sql as $$
    select h.date_time::text, h.id_modeling from dbo.t_modeling_head h order by h.date_time, h.id_modeling
$$;

-- CL_GRAPH_PROC.GET_ID_MODELING_BY_ID_RUN: the id of a run by its key, 0 for no such run
create function dbo.valtavansp_get_id_modeling_by_id_run(pardate_time varchar, out parid_modeling bigint)
language sql as $$
    select coalesce((select h.id_modeling from dbo.t_modeling_head h where h.date_time = pardate_time), 0)
$$;

-- CL_MODELING.TAKE_MODELING_HEAD (A_CLASS_PERFOM takes its first field): the number of arrivals of the start event,
-- the period of modelling, the arrival times ("t=t=..."), the kind of the arrival stream (2 a fixed interval), the
-- run's id; no row for no such run
create function dbo.valtavansp_take_modeling_head(pardate_time varchar)
returns table (number_event integer, period integer, string_event text, type_stream integer, id_modeling bigint)
language sql as $$
    select coalesce(h.number_event, 0), coalesce(h.period, 0), coalesce(h.string_event, '')::text,
           coalesce(h.type_stream, 0), h.id_modeling
    from dbo.t_modeling_head h where h.date_time = pardate_time
$$;

-- ReadBD.StringListCenter: the centres of a run (<vroot><center idRole NameRole NumberRes/>...</vroot>)
create function dbo.valtavansp_get_plan_center_run(parid_run varchar) returns table (plan_center xml)
language sql as $$ select h.plan_center from dbo.t_modeling_head h where h.date_time = parid_run $$;

-- WriteBD.DeleteSelectedRunModeling (PoiskNaSheme): a run with every row of it, the values of object parameters and
-- resources sampled in it (area G's tables) and the counters of its parameter blocks
create function dbo.valtavansp_delete_selected_run_modeling(parid_run varchar) returns void
language sql as $$
    delete from dbo.t_modeling_work_param where date_time = parid_run;
    delete from dbo.t_modeling_work_resource where date_time = parid_run;
    delete from dbo.t_modeling_param_operation where date_time = parid_run;
    delete from dbo.t_modeling_head where date_time = parid_run;
$$;

-- ===== The time line of the centres (CL_GRAPH_PROC: "run time line and total time") =====

-- GET_LIST_MODELING_TIME_LINE: every record of the run's time line in the order written: time point, centre, busy
-- workplaces, queue length
create function dbo.valtavansp_get_list_modeling_time_line(parid_run varchar)
returns table (time_point integer, id_role bigint, busy_res integer, event_tail integer)
language sql as $$
    select t.time_point, t.id_role, t.busy_res, t.event_tail from dbo.t_modeling_time_line t
    where t.date_time = parid_run order by t.id_aux
$$;

-- GET_LIST_MODELING_TIME_LINE_FIRST: the first record of the run's time line with its id (no row for none)
create function dbo.valtavansp_get_list_modeling_time_line_first(parid_run varchar)
returns table (id_aux bigint, time_point integer, id_role bigint, busy_res integer, event_tail integer)
language sql as $$
    select t.id_aux, t.time_point, t.id_role, t.busy_res, t.event_tail from dbo.t_modeling_time_line t
    where t.date_time = parid_run order by t.id_aux limit 1
$$;

-- GET_LIST_MODELING_TIME_LINE_SINGL: the record that follows the record ID_AUX in the run's time line, one step on
-- (no row after the last)
create function dbo.valtavansp_get_list_modeling_time_line_singl(parid_run varchar, parid_aux bigint)
returns table (id_aux bigint, time_point integer, id_role bigint, busy_res integer, event_tail integer)
language sql as $$
    select t.id_aux, t.time_point, t.id_role, t.busy_res, t.event_tail from dbo.t_modeling_time_line t
    where t.date_time = parid_run and t.id_aux > parid_aux order by t.id_aux limit 1
$$;

-- GET_MODELING_MAX_TIME_LINE: the run's total time, its last time point (no row for a run with no time line)
create function dbo.valtavansp_get_modeling_max_time_line(parid_run varchar) returns table (max_time integer)
language sql as $$
    select max(t.time_point) from dbo.t_modeling_time_line t where t.date_time = parid_run having count(*) > 0
$$;

-- ===== What the simulator reads of the model =====

-- Cl_REPORT_AUX_DOP.GET_ID_START_PROC_FOR_START_EVENT: the process of a (start) event's block, 0 for no such block
create function dbo.valtavansp_get_id_start_proc_for_start_event(parid_start_event bigint, out parid_proc bigint)
language sql as $$ select coalesce((select b.fk_id_bp from dbo.t_bo b where b.id_bo = parid_start_event), 0) $$;

-- Cl_MODEL_WITH_SUBPROCESS.TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME: the attributes of the bunker of a bunker process
-- (the block with bunker attributes): the number of orders it collects, the durations of its work
create function dbo.valtavansp_take_number_order_collect_min_max_time(parid_proc bigint)
returns table (number_order_collect integer, min_time time, max_time time)
language sql as $$
    select a.number_order_collect, a.min_time::time, a.max_time::time
    from dbo.tattrib_bunker a join dbo.t_bo b on b.id_bo = a.id_bo
    where b.fk_id_bp = parid_proc order by b.id_bo limit 1
$$;

-- Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER: the bunker's block of a bunker process (NULL for none)
create function dbo.genfun_get_id_bo_for_bunker(parid_proc_bunker bigint) returns bigint
language sql as $$
    select b.id_bo from dbo.tattrib_bunker a join dbo.t_bo b on b.id_bo = a.id_bo
    where b.fk_id_bp = parid_proc_bunker order by b.id_bo limit 1
$$;

-- CL_PERFOM_PROC_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY: the delay of an output event, DELAY_MAX before DELAY_MIN,
-- in TimeSpan ticks (no row for a block with no such attributes)
create function dbo.day_take_attrib_event_output_delay(parid_bo bigint)
returns table (delay_max_day bigint, delay_min_day bigint)
language sql as $$
    select dbo.f_ticks_of(a.delay_max), dbo.f_ticks_of(a.delay_min) from dbo.tattrib_event_output a
    where a.id_bo = parid_bo
$$;

-- ReadBD.StringListOutputEventDop: the input event (of any process) of the same name that an output event launches:
-- one row (id as text, name); '0' and the name given when no process takes it
create function dbo.valtavansp_get_list_output_event_for_checklist_dop(parname_event varchar)
returns table (id_event text, name_event text)
language sql as $$
    select coalesce((select b.id_bo::text from dbo.t_bo b
                     where b.name_bo = parname_event and b.kod_type_bo in (4, 5) order by b.id_bo limit 1), '0'),
           parname_event::text
$$;

-- ===== Parameter (loop) blocks and queues in a run (Cl_RUN_TIME_PROC) =====

-- AGSP_DROP_PARAM: the block's count in the run starts again (from the block's VALUE_PARAM). RETURN_COD 0.
create function dbo.agsp_drop_param(parid_run varchar, parid_proc bigint, parid_bo bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_modeling_param_operation
    where date_time = parid_run and id_proc = parid_proc and id_bo = parid_bo;
    parreturn_cod := 0;
end $$;

-- AGSP_FETCH_VALUE_PARAM_FOR_OPERATION: one pass of the block: the passes left after it (the count starts at the
-- block's VALUE_PARAM, tattrib_loop; 0 with none); at 0 or less the loop is done
create function dbo.agsp_fetch_value_param_for_operation(parid_run varchar, parid_proc bigint, parid_bo bigint,
    out parvalue_param integer)
language sql as $$
    insert into dbo.t_modeling_param_operation as c (date_time, id_proc, id_bo, value_param)
    values (parid_run, parid_proc, parid_bo,
            coalesce((select l.value_param from dbo.tattrib_loop l where l.id_bo = parid_bo), 0) - 1)
    on conflict (date_time, id_proc, id_bo) do update set value_param = c.value_param - 1
    returning value_param
$$;

-- AGSP_FETCH_LENGTH_QUEUE_FOR_ROLE: the length of the centre's queue at a time point of the run: that of its last
-- record of the time line up to then, 0 before its first
create function dbo.agsp_fetch_length_queue_for_role(parid_run varchar, parid_role bigint, partime_point integer)
returns table (length_queue integer)
language sql as $$
    select coalesce((select t.event_tail from dbo.t_modeling_time_line t
                     where t.date_time = parid_run and t.id_role = parid_role and t.time_point <= partime_point
                     order by t.time_point desc, t.id_aux desc limit 1), 0)
$$;
