-- Run statistics and reports (area I): figures computed from the rows that a modelling run wrote (area H's
-- t_modeling_head with the run's process plan, t_modeling_post, t_modeling_data, t_modeling_time_line; area G's
-- sampled parameters and resources). A run is keyed by its DATE_TIME (ID_RUN, "yyyyMMdd_HHmmss"); times are whole
-- units of the run's scale counted from its start; a token (H_KOD) is one arrival of the start event.
--
-- Terms used below, all taken from the trace (t_modeling_data says what each KIND_EVENT means):
--   arrival of a token at an input event   its first '4'/'5' row at that event
--   end of a token at an output event      its first '6' row at that event
--   entry of a token into the run          its first arrival at any input event
--   exit of a token from the run           its last end at a final event of the run: an output event of the run's
--                                          plan that no input event of the plan takes (by name)
--   a chain                                the tokens that arrived at its start event and ended at its finish event
--   entering the static (steady) mode      from the first entry to the first exit: the system fills up
--   the static mode                        from the first exit to the last entry: tokens come in and go out
--   exiting the static mode                from the last entry to the last exit: the system empties

-- ===== Helpers: the run's plan and the steps of its tokens =====

-- the events of a run's process plan: id, process, direction ('in'/'out'), link code (an output event leads to the
-- input events of the same code) and name
create function dbo.f_run_plan_event(parid_run varchar)
returns table (id_event bigint, id_proc bigint, type_event text, h_kod text, name_event text)
language sql stable as $$
    select x.id, x.idp, x.type, x.h_kod, x.name
    from dbo.t_modeling_head h,
         xmltable('//event' passing h.plan_process_model
                  columns id bigint path '@id', idp bigint path '@idp', type text path '@type',
                          h_kod text path '@h_kod', name text path '@Name') x
    where h.date_time = parid_run
$$;

-- the processes of a run's plan with their kind (t_bp.type_bp: 0 a procedure, 1 a synchroniser, 2 a bunker)
create function dbo.f_run_plan_proc(parid_run varchar)
returns table (id_proc bigint, type_proc integer)
language sql stable as $$
    select distinct x.id, coalesce(x.type, 0)
    from dbo.t_modeling_head h,
         xmltable('//proc' passing h.plan_process_model columns id bigint path '@id', type integer path '@type') x
    where h.date_time = parid_run
$$;

-- the final events of a run: the output events of its plan that no input event of the plan takes
create function dbo.f_run_final_event(parid_run varchar) returns setof bigint
language sql stable as $$
    select distinct o.id_event from dbo.f_run_plan_event(parid_run) o
    where o.type_event = 'out'
      and not exists (select 1 from dbo.f_run_plan_event(parid_run) i
                      where i.type_event = 'in' and i.name_event = o.name_event)
$$;

-- the input events that an output event of a run leads to: those of synchronisers (parsynch) or of the other processes
create function dbo.f_run_next_in_event(parid_run varchar, parid_event_out bigint, parsynch boolean)
returns setof bigint
language sql stable as $$
    select distinct i.id_event
    from dbo.f_run_plan_event(parid_run) o
    join dbo.f_run_plan_event(parid_run) i on i.type_event = 'in' and i.h_kod = o.h_kod
    join dbo.f_run_plan_proc(parid_run) p on p.id_proc = i.id_proc
    where o.type_event = 'out' and o.id_event = parid_event_out and (p.type_proc = 1) = parsynch
$$;

-- the arrival of each token at an input event
create function dbo.f_token_arrival(parid_run varchar, parid_event bigint)
returns table (h_kod integer, int_time integer)
language sql stable as $$
    select d.h_kod, min(d.int_time) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.id_event = parid_event and d.kind_event in ('4', '5') group by d.h_kod
$$;

-- the end of each token at an output event
create function dbo.f_token_end(parid_run varchar, parid_event bigint)
returns table (h_kod integer, int_time integer)
language sql stable as $$
    select d.h_kod, min(d.int_time) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.id_event = parid_event and d.kind_event = '6' group by d.h_kod
$$;

-- the tokens that arrived at an input event and ended at an output event then: the arrival and the end of each
create function dbo.f_token_pass(parid_run varchar, parid_event_in bigint, parid_event_out bigint)
returns table (h_kod integer, time_in integer, time_out integer)
language sql stable as $$
    select a.h_kod, a.int_time, e.int_time
    from dbo.f_token_arrival(parid_run, parid_event_in) a join dbo.f_token_end(parid_run, parid_event_out) e
         on e.h_kod = a.h_kod and e.int_time >= a.int_time
$$;

-- when the synchroniser (a process of type 1) that an input event belongs to let each token go on (its output
-- event, '6'); none for an input event of another process
create function dbo.f_token_sync_release(parid_run varchar, parid_event_in bigint)
returns table (h_kod integer, int_time integer)
language sql stable as $$
    select d.h_kod, min(d.int_time) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event = '6'
      and d.id_proc = (select b.fk_id_bp from dbo.t_bo b join dbo.t_bp p on p.id_bp = b.fk_id_bp
                       where b.id_bo = parid_event_in and p.type_bp = 1)
    group by d.h_kod
$$;

-- the entry of each token into the run
create function dbo.f_token_entry(parid_run varchar)
returns table (h_kod integer, int_time integer)
language sql stable as $$
    select d.h_kod, min(d.int_time) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event in ('4', '5') and d.h_kod > 0 group by d.h_kod
$$;

-- the exit of each token from the run
create function dbo.f_token_exit(parid_run varchar)
returns table (h_kod integer, int_time integer)
language sql stable as $$
    select d.h_kod, max(d.int_time) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event = '6' and d.h_kod > 0
      and d.id_event in (select dbo.f_run_final_event(parid_run))
    group by d.h_kod
$$;

-- the time of a token from its arrival at one event to a later step at another (each set: token, time)
create function dbo.f_token_duration(parfrom_time integer, parto_time integer) returns integer
language sql immutable as $$ select case when parto_time >= parfrom_time then parto_time - parfrom_time end $$;

-- the run's span: its last time point (0 for a run with no rows)
create function dbo.f_run_span(parid_run varchar) returns integer
language sql stable as $$
    select coalesce(max(d.int_time), 0) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event <> 'Perfom'
$$;

-- the waits of tokens: each time a token was taken from the queue of a centre ('-6'), how long it had waited since it
-- joined the queue ('50', same token and process); each time a token left a bunker with its batch ('72'), how long it
-- had been collected since it entered the bunker ('70'). A bunker's own queue ('50'/'-6' of a process of type 2)
-- counts as the bunker's.
create function dbo.f_queue_wait(parid_run varchar)
returns table (id_aux bigint, id_role bigint, id_proc bigint, h_kod integer, wait integer, bunker boolean)
language sql stable as $$
    select t.id_aux, t.id_role, t.id_proc, t.h_kod, t.int_time - q.int_time,
           t.kind_event = '72' or coalesce(b.type_bp = 2, false)
    from dbo.t_modeling_data t
    cross join lateral (select s.int_time from dbo.t_modeling_data s
                        where s.date_time = t.date_time and s.h_kod = t.h_kod and s.id_proc = t.id_proc
                          and s.kind_event = case t.kind_event when '-6' then '50' else '70' end and s.id_aux < t.id_aux
                        order by s.id_aux desc limit 1) q
    left join dbo.t_bp b on b.id_bp = t.id_proc
    where t.date_time = parid_run and t.kind_event in ('-6', '72')
$$;

-- the work of tokens on the workplaces of the centres: each start of work of a token on a process ('-5' at once, '-6'
-- taken from the queue) up to the end event of that process that follows for the same token ('6', when the workplace is
-- freed). The workplace is held from the start to the end (the end event's delay included), as the run's time line
-- counts its busy workplaces.
create function dbo.f_token_work(parid_run varchar)
returns table (h_kod integer, id_proc bigint, id_role bigint, time_start integer, time_end integer)
language sql stable as $$
    select s.h_kod, s.id_proc, s.id_role, s.int_time, e.int_time
    from dbo.t_modeling_data s
    cross join lateral (select f.int_time from dbo.t_modeling_data f
                        where f.date_time = s.date_time and f.id_proc = s.id_proc and f.h_kod = s.h_kod
                          and f.kind_event = '6' and f.id_aux > s.id_aux
                        order by f.id_aux limit 1) e
    where s.date_time = parid_run and s.kind_event in ('-5', '-6')
$$;

-- ===== The run's head and spans (CL_MODELING) =====

-- TAKE_STRING_EVENT: the arrival times of the start event ("t=t=..."); refuses a run that is not there
create function dbo.valtavansp_take_string_event(parid_run varchar, out parstring_event varchar)
language plpgsql as $$
begin
    perform dbo.f_check_run(parid_run);
    select coalesce(h.string_event, '') into parstring_event from dbo.t_modeling_head h where h.date_time = parid_run;
end $$;

-- GET_SPAN_MODELING: the span of the run (its last time point); refuses a run that is not there
create function dbo.valtavansp_get_span_modeling(parid_run varchar, out parreturn_span_modeling integer)
language plpgsql as $$
begin
    perform dbo.f_check_run(parid_run);
    parreturn_span_modeling := dbo.f_run_span(parid_run);
end $$;

-- GET_SPAN_STATIC_MODE: the span of the static mode of the run, from the first exit to the last entry (0 when the
-- run never reached it); refuses a run that is not there
create function dbo.valtavansp_get_span_static_mode(parid_run varchar, out parreturn_span_static_mode integer)
language plpgsql as $$
begin
    perform dbo.f_check_run(parid_run);
    parreturn_span_static_mode := greatest(coalesce((select max(e.int_time) from dbo.f_token_entry(parid_run) e)
                                                    - (select min(x.int_time) from dbo.f_token_exit(parid_run) x), 0), 0);
end $$;

-- GET_SPAN_ENTER_STATIC_MODE_NEW: for each token that left the run, in the order they left, the time from the first
-- entry into the run to its exit; the first row is the span of entering the static mode
create function dbo.valtavansp_get_span_enter_static_mode_new(parid_run varchar) returns table (span_enter integer)
language sql stable as $$
    select x.int_time - (select min(e.int_time) from dbo.f_token_entry(parid_run) e)
    from dbo.f_token_exit(parid_run) x order by x.int_time, x.h_kod
$$;

-- GET_SPAN_EXIT_STATIC_MODE_NEW: for each token that entered the run and left it, in the order they entered, the time
-- from its entry to the last exit from the run; the last row is the span of exiting the static mode
create function dbo.valtavansp_get_span_exit_static_mode_new(parid_run varchar) returns table (span_exit integer)
language sql stable as $$
    select (select max(x.int_time) from dbo.f_token_exit(parid_run) x) - e.int_time
    from dbo.f_token_entry(parid_run) e
    where e.h_kod in (select x.h_kod from dbo.f_token_exit(parid_run) x)
    order by e.int_time, e.h_kod
$$;

-- Cl_REPORT_AUX_DOP.SPAN_ENTER_STATIC_MODE_TOTAL_RUN: the span of entering the static mode of the whole run, from the
-- first entry to the first exit (0 when no token left the run)
create function dbo.get_span_enter_static_mode_total_run(parid_run varchar) returns integer
language sql stable as $$
    select coalesce((select min(x.int_time) from dbo.f_token_exit(parid_run) x)
                    - (select min(e.int_time) from dbo.f_token_entry(parid_run) e), 0)
$$;

-- ===== Times of the events of a run, in the order they happened (CL_MODELING: charts of intervals) =====

-- GET_LIST_MODELING_TIME_EVENT_START: the arrivals at a (start) input event
create function dbo.valtavansp_get_list_modeling_time_event_start(parid_run varchar, parid_event bigint)
returns table (int_time integer)
language sql stable as $$
    select d.int_time from dbo.t_modeling_data d
    where d.date_time = parid_run and d.id_event = parid_event and d.kind_event in ('4', '5')
    order by d.int_time, d.id_aux
$$;

-- GET_LIST_MODELING_TIME_EVENT_FINISH: the ends at a (finish) end event of a chain
create function dbo.valtavansp_get_list_modeling_time_event_finish(parid_run varchar, parid_event bigint)
returns table (int_time integer)
language sql stable as $$
    select d.int_time from dbo.t_modeling_data d
    where d.date_time = parid_run and d.id_event = parid_event and d.kind_event = '6'
    order by d.int_time, d.id_aux
$$;

-- GET_LIST_MODELING_TIME_EVENT_OUT: the times an output event happened: the ends of tokens at it, and for a bunker's
-- output event the releases of its batches ('60' at the output event)
create function dbo.valtavansp_get_list_modeling_time_event_out(parid_run varchar, parid_event bigint)
returns table (int_time integer)
language sql stable as $$
    select d.int_time from dbo.t_modeling_data d
    where d.date_time = parid_run and d.id_event = parid_event and d.kind_event in ('6', '60')
    order by d.int_time, d.id_aux
$$;

-- GET_LIST_MODELING_TIME_EVENT_INTERIM: the times the tokens of an intermediate output event reached the next
-- process (each token's first arrival at an input event that the output event leads to, synchronisers aside)
create function dbo.valtavansp_get_list_modeling_time_event_interim(parid_run varchar, parid_event bigint)
returns table (int_time integer)
language sql stable as $$
    select min(d.int_time) from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event in ('4', '5')
      and d.id_event in (select dbo.f_run_next_in_event(parid_run, parid_event, false))
    group by d.h_kod order by 1, d.h_kod
$$;

-- GET_LIST_MODELING_TIME_EVENT_INTERIM_SYNCH: the times the synchronisers that an intermediate output event leads to
-- let its tokens go on
create function dbo.valtavansp_get_list_modeling_time_event_interim_synch(parid_run varchar, parid_event bigint)
returns table (int_time integer)
language sql stable as $$
    select r.int_time
    from (select distinct s.h_kod, s.int_time
          from dbo.f_run_next_in_event(parid_run, parid_event, true) n,
               dbo.f_token_sync_release(parid_run, n) s
          where s.h_kod in (select e.h_kod from dbo.f_token_end(parid_run, parid_event) e)) r
    order by r.int_time, r.h_kod
$$;

-- ===== Performance times of tokens (CL_MODELING: charts and "delta time" statistics), one row a token =====

-- GET_MODELING_TIME_PERFOM_TO_END: from the arrival at a process's input event to the end at its end event
create function dbo.valtavansp_get_modeling_time_perfom_to_end(parid_run varchar, parid_event_in bigint,
    parid_event_out bigint)
returns table (time_perfom integer)
language sql stable as $$
    select p.time_out - p.time_in from dbo.f_token_pass(parid_run, parid_event_in, parid_event_out) p order by p.h_kod
$$;

-- GET_MODELING_TIME_PERFOM: from the arrival at a process's input event to the arrival at the input event of the next
-- process (ID_EVENT_OUT), which the process's output event leads to
create function dbo.valtavansp_get_modeling_time_perfom(parid_run varchar, parid_event_in bigint,
    parid_event_out bigint)
returns table (time_perfom integer)
language sql stable as $$
    select dbo.f_token_duration(a.int_time, n.int_time)
    from dbo.f_token_arrival(parid_run, parid_event_in) a join dbo.f_token_arrival(parid_run, parid_event_out) n
         on n.h_kod = a.h_kod and n.int_time >= a.int_time
    order by a.h_kod
$$;

-- GET_MODELING_TIME_PERFOM_SYNCH: from the arrival at a process's input event until the synchroniser whose input
-- event is ID_EVENT_OUT let the token go on
create function dbo.valtavansp_get_modeling_time_perfom_synch(parid_run varchar, parid_event_in bigint,
    parid_event_out bigint)
returns table (time_perfom integer)
language sql stable as $$
    select dbo.f_token_duration(a.int_time, s.int_time)
    from dbo.f_token_arrival(parid_run, parid_event_in) a join dbo.f_token_sync_release(parid_run, parid_event_out) s
         on s.h_kod = a.h_kod and s.int_time >= a.int_time
    order by a.h_kod
$$;

-- GET_MODELING_TIME_PERFOM_CHAIN: the time of each token through a chain, from its arrival at the chain's start event
-- to its end at the chain's finish event
create function dbo.valtavansp_get_modeling_time_perfom_chain(parid_run varchar, parid_event_in bigint,
    parid_event_out bigint)
returns table (time_perfom integer)
language sql stable as $$
    select p.time_out - p.time_in from dbo.f_token_pass(parid_run, parid_event_in, parid_event_out) p order by p.h_kod
$$;

-- GET_MODELING_DO_TIME: "delta time" of a run from its entry event to its exit event, one row a token
create function dbo.valtavansp_get_modeling_do_time(parid_run varchar, parid_event_in bigint, parid_event_out bigint)
returns table (do_time integer)
language sql stable as $$
    select p.time_out - p.time_in from dbo.f_token_pass(parid_run, parid_event_in, parid_event_out) p order by p.h_kod
$$;

-- GET_MODELING_DO_TIME_INTERIM_EVENT: "delta time" from the entry event until the tokens of an intermediate output
-- event reached the next process
create function dbo.valtavansp_get_modeling_do_time_interim_event(parid_run varchar, parid_event_in bigint,
    parid_event_interim bigint)
returns table (do_time integer)
language sql stable as $$
    select dbo.f_token_duration(a.int_time, min(n.int_time))
    from dbo.f_token_arrival(parid_run, parid_event_in) a
    join dbo.f_token_end(parid_run, parid_event_interim) i on i.h_kod = a.h_kod
    join dbo.t_modeling_data n on n.date_time = parid_run and n.h_kod = a.h_kod and n.kind_event in ('4', '5')
         and n.id_event in (select dbo.f_run_next_in_event(parid_run, parid_event_interim, false))
         and n.int_time >= a.int_time
    group by a.h_kod, a.int_time
    order by a.h_kod
$$;

-- GET_MODELING_DO_TIME_INTERIM_EVENT_SYNCH: "delta time" from the entry event until the synchroniser that an
-- intermediate output event leads to let the token go on
create function dbo.valtavansp_get_modeling_do_time_interim_event_synch(parid_run varchar, parid_event_in bigint,
    parid_event_interim bigint)
returns table (do_time integer)
language sql stable as $$
    select dbo.f_token_duration(a.int_time, min(s.int_time))
    from dbo.f_token_arrival(parid_run, parid_event_in) a
    join dbo.f_token_end(parid_run, parid_event_interim) i on i.h_kod = a.h_kod
    join lateral (select r.int_time
                  from dbo.f_run_next_in_event(parid_run, parid_event_interim, true) n,
                       dbo.f_token_sync_release(parid_run, n) r
                  where r.h_kod = a.h_kod and r.int_time >= a.int_time) s on true
    group by a.h_kod, a.int_time
    order by a.h_kod
$$;

-- ===== Queues (CL_MODELING, Cl_REPORT_AUX_DOP) =====

-- GET_TIME_QUEUE_CHAIN: each wait of a token in the queue of a centre, in the order the tokens were taken; one 0 when
-- no token waited (the chart of the queue, Cl_DRAW_GRAF.DrawHistogramQueue, reads "0" as no queue)
create function dbo.valtavansp_get_time_queue_chain(parid_run varchar) returns table (time_queue integer)
language plpgsql stable as $$
begin
    return query select w.wait from dbo.f_queue_wait(parid_run) w where not w.bunker order by w.id_aux;
    if not found then time_queue := 0; return next; end if;
end $$;

-- GET_TIME_QUEUE_BUNKER: each delay of a token in a bunker until its batch was collected, in the order they left; one
-- 0 when no token was delayed (Cl_DRAW_GRAF.DrawHistogramDelayBunker reads "0" as no delay)
create function dbo.valtavansp_get_time_queue_bunker(parid_run varchar) returns table (time_queue integer)
language plpgsql stable as $$
begin
    return query select w.wait from dbo.f_queue_wait(parid_run) w where w.bunker order by w.id_aux;
    if not found then time_queue := 0; return next; end if;
end $$;

-- GSP_GET_LIST_QUEUE_SIZE_TO_ROLE_CHAIN: for each centre (post) of the processes of a chain (ProcRunType), in the
-- order the run first used it: its id, its code, the longest its queue got in the run, and the longest a token of
-- these processes waited in it (0 for none)
create function dbo.gsp_get_list_queue_size_to_role_chain(parid_run varchar, procrun dbo.procruntype[])
returns table (id_post bigint, kod_post text, max_count_token_in_queue integer,
               max_proc_queue_time_in_state_token integer)
language sql stable as $$
    select r.id_role, p.kod_post::text,
           coalesce((select max(t.event_tail) from dbo.t_modeling_time_line t
                     where t.date_time = parid_run and t.id_role = r.id_role), 0),
           coalesce((select max(w.wait) from dbo.f_queue_wait(parid_run) w
                     where not w.bunker and w.id_role = r.id_role
                       and w.id_proc in (select c.id_proc from unnest(procrun) c)), 0)
    from (select d.id_role, min(d.id_aux) as first_aux from dbo.t_modeling_data d
          where d.date_time = parid_run and d.id_proc in (select c.id_proc from unnest(procrun) c)
          group by d.id_role) r
    left join dbo.t_post p on p.id_post = r.id_role
    order by r.first_aux
$$;

-- ===== Role load of a run (CL_MODELING.ZAGRUZRA_ROLE) =====

-- GET_LIST_MODELING_ROLE_FOR_RUN_DOP: the centres of the run, numbered in the order written: number, post, the post's
-- name as the run wrote it, its workplaces
create function dbo.valtavansp_get_list_modeling_role_for_run_dop(parid_run varchar)
returns table (p_p bigint, id_post bigint, name_post text, number_vacancy integer)
language sql stable as $$
    select row_number() over (order by m.id_aux), m.fk_id_post, coalesce(m.short_name_post, '')::text,
           m.number_vacancy
    from dbo.t_modeling_post m where m.date_time = parid_run order by m.id_aux
$$;

-- GET_MODELING_WORKING_ROLE: the average load of a centre in the run, the share of the time its workplaces were
-- busy: the busy workplaces of its time line over time / (workplaces x the run's span); 0 for a centre that the run
-- does not have or a run of no span; refuses a run that is not there
create function dbo.valtavansp_get_modeling_working_role(parid_run varchar, parid_role bigint,
    out parreturn_zagruzka double precision)
language plpgsql as $$
declare
    span integer;
    places integer;
    busy bigint;
begin
    perform dbo.f_check_run(parid_run);
    span := dbo.f_run_span(parid_run);
    select m.number_vacancy into places from dbo.t_modeling_post m
    where m.date_time = parid_run and m.fk_id_post = parid_role;
    select coalesce(sum(t.busy_res::bigint * (coalesce(t.next_point, span) - t.time_point)), 0) into busy
    from (select l.busy_res, l.time_point,
                 lead(l.time_point) over (order by l.time_point, l.id_aux) as next_point
          from dbo.t_modeling_time_line l where l.date_time = parid_run and l.id_role = parid_role) t;
    parreturn_zagruzka := case when coalesce(places, 0) > 0 and span > 0 then busy::double precision / (places * span)
                               else 0 end;
end $$;

-- Cl_REPORT_AUX_PERF: DOC_MODEL_ZAGRUZKA_ROLE_NOT_BASIC_CHAIN: the load of the roles of the side of the model that
-- serves one finish event only: the processes of the run's plan that lead to this event and to no other final event
-- of the run. One row a role (in the order the run wrote its centres): post, name, salary type, workplaces, the time
-- its workplaces were busy with the tokens in these processes
create function dbo.doc_model_zagruzka_role_not_basic_chain(parid_run varchar, parid_event_finish bigint)
returns table (id_role bigint, name_role text, salary_type integer, vacancy_role integer, time_to_load integer)
language sql stable as $$
    with recursive
    ev as (select * from dbo.f_run_plan_event(parid_run)),
    edge as (select o.id_proc as from_proc, i.id_proc as to_proc
             from ev o join ev i on o.type_event = 'out' and i.type_event = 'in' and i.h_kod = o.h_kod),
    lead_to (id_event, id_proc) as (
        select e.id_event, e.id_proc from ev e
        where e.type_event = 'out'
          and (e.id_event = parid_event_finish or e.id_event in (select dbo.f_run_final_event(parid_run)))
        union
        select l.id_event, g.from_proc from lead_to l join edge g on g.to_proc = l.id_proc),
    side as (select l.id_proc from lead_to l where l.id_event = parid_event_finish
             except
             select l.id_proc from lead_to l where l.id_event <> parid_event_finish)
    select m.fk_id_post, coalesce(m.short_name_post, p.name_post)::text, p.salary_type, m.number_vacancy,
           sum(w.time_end - w.time_start)::integer
    from dbo.f_token_work(parid_run) w
    join dbo.t_modeling_post m on m.date_time = parid_run and m.fk_id_post = w.id_role
    left join dbo.t_post p on p.id_post = m.fk_id_post
    where w.id_proc in (select s.id_proc from side s)
    group by m.id_aux, m.fk_id_post, m.short_name_post, p.name_post, p.salary_type, m.number_vacancy
    order by m.id_aux
$$;

-- ===== The rows of a run (CL_MODELING: raw data and the run's log file) =====

-- GET_LIST_MODELING_DATA_RUN: the run's trace in the order written
create function dbo.valtavansp_get_list_modeling_data_run(parid_run varchar)
returns table (date_time text, id_role bigint, name_role text, item_res integer, name_proc text, id_proc bigint,
               name_event text, id_event bigint, h_kod integer, int_time integer, kind_event text)
language sql stable as $$
    select d.date_time::text, coalesce(d.id_role, 0), coalesce(d.name_role, '')::text, coalesce(d.item_res, -1),
           coalesce(d.name_proc, '')::text, coalesce(d.id_proc, 0), coalesce(d.name_event, '')::text,
           coalesce(d.id_event, 0), coalesce(d.h_kod, 0), coalesce(d.int_time, 0), coalesce(d.kind_event, '')::text
    from dbo.t_modeling_data d where d.date_time = parid_run order by d.id_aux
$$;

-- the name of a kind of step of the trace, for the log file
create function dbo.f_name_kind_event(parkind_event varchar) returns text
language sql immutable as $$
    select case parkind_event
        when '4' then 'Входное событие' when '5' then 'Событие по времени' when '11' then 'Вызов подпроцесса'
        when '50' then 'В очередь' when '-5' then 'Начало работы' when '-6' then 'Работа из очереди'
        when 'Perfom' then 'Выполнение' when '60' then 'Событие обслужено' when '6' then 'Выходное событие'
        when '-4' then 'Ресурс освобожден' when '70' then 'Вход в бункер' when '72' then 'Выход из бункера'
        when '73' then 'Из бункера в процесс' else coalesce(parkind_event, '') end
$$;

-- GET_LIST_MODELING_DATA_RUN_NEW: the run's trace for the log file, in the order written: event, process, the
-- sub-process the process belongs to ('' for none), the kind of step, its time, the role, the workplace, the free
-- workplaces of the centre then (after the last change of its time line up to the step; a work's duration row
-- ('Perfom') takes the time of the step before it), the token
create function dbo.valtavansp_get_list_modeling_data_run_new(parid_run varchar)
returns table (name_ev text, name_proc text, name_subprocess text, type_event text, time_on_scale integer,
               role text, num_hold_resources integer, count_free_resources integer, token integer)
language sql stable as $$
    select coalesce(d.name_event, '')::text, coalesce(d.name_proc, '')::text, coalesce(s.name_sub_process, '')::text,
           dbo.f_name_kind_event(d.kind_event), coalesce(d.int_time, 0), coalesce(d.name_role, '')::text,
           coalesce(d.item_res, -1),
           coalesce(m.number_vacancy - (select l.busy_res from dbo.t_modeling_time_line l
                                        where l.date_time = d.date_time and l.id_role = d.id_role
                                          and l.time_point <= d.at_time
                                        order by l.time_point desc, l.id_aux desc limit 1), m.number_vacancy, 0),
           coalesce(d.h_kod, 0)
    from (select x.*, case when x.kind_event = 'Perfom'
                           then (select y.int_time from dbo.t_modeling_data y
                                 where y.date_time = x.date_time and y.id_aux < x.id_aux and y.kind_event <> 'Perfom'
                                 order by y.id_aux desc limit 1)
                           else x.int_time end as at_time
          from dbo.t_modeling_data x where x.date_time = parid_run) d
    left join dbo.t_bp b on b.id_bp = d.id_proc
    left join dbo.t_subprocess s on s.id_sub_process = b.fk_id_sub_process
    left join dbo.t_modeling_post m on m.date_time = d.date_time and m.fk_id_post = d.id_role
    order by d.id_aux
$$;

-- ===== Sums of parameters and resources sampled in a run (CL_MODELING), one row a token =====
-- The sums add the values of the parameters (resources) marked for summing (MARK_SUM 1) of one name and unit.

-- GET_MODELING_LIST_SUM_PARAM: the sum over the processes of a chain (ProcRunType)
create function dbo.valtavansp_get_modeling_list_sum_param(parid_run varchar, name_param varchar,
    unit_measure varchar, procrun dbo.procruntype[])
returns table (sum_value double precision)
language sql stable as $$
    select sum(w.value_param) from dbo.t_modeling_work_param w
    where w.date_time = parid_run and w.mark_sum = 1
      and w.name_param = valtavansp_get_modeling_list_sum_param.name_param
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_sum_param.unit_measure, '')
      and w.id_proc in (select c.id_proc from unnest(procrun) c)
    group by w.token order by w.token
$$;

-- GET_MODELING_LIST_SUM_PARAM_TOKEN: the sum over all the processes of the run
create function dbo.valtavansp_get_modeling_list_sum_param_token(parid_run varchar, name_param varchar,
    unit_measure varchar)
returns table (sum_value double precision)
language sql stable as $$
    select sum(w.value_param) from dbo.t_modeling_work_param w
    where w.date_time = parid_run and w.mark_sum = 1
      and w.name_param = valtavansp_get_modeling_list_sum_param_token.name_param
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_sum_param_token.unit_measure, '')
    group by w.token order by w.token
$$;

-- GET_MODELING_LIST_SUM_RESOURCE_TOKEN: the sum of a resource over the processes of a chain (ProcRunType)
create function dbo.valtavansp_get_modeling_list_sum_resource_token(parid_run varchar, name_resource varchar,
    unit_measure varchar, procrun dbo.procruntype[])
returns table (sum_value double precision)
language sql stable as $$
    select sum(w.value_param) from dbo.t_modeling_work_resource w
    where w.date_time = parid_run and w.mark_sum = 1
      and w.name_resource = valtavansp_get_modeling_list_sum_resource_token.name_resource
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_sum_resource_token.unit_measure, '')
      and w.id_proc in (select c.id_proc from unnest(procrun) c)
    group by w.token order by w.token
$$;

-- GET_MODELING_LIST_DATA_SUM_PARAM_FOR_TOKEN: the sum over all the processes of the run with the number of values
-- summed
create function dbo.valtavansp_get_modeling_list_data_sum_param_for_token(parid_run varchar, name_param varchar,
    unit_measure varchar)
returns table (sum_value double precision, count_value bigint)
language sql stable as $$
    select sum(w.value_param), count(*) from dbo.t_modeling_work_param w
    where w.date_time = parid_run and w.mark_sum = 1
      and w.name_param = valtavansp_get_modeling_list_data_sum_param_for_token.name_param
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_data_sum_param_for_token.unit_measure, '')
    group by w.token order by w.token
$$;

-- GET_MODELING_LIST_DATA_SUM_RESOURCE_FOR_TOKEN: the sum of a resource over the processes of a chain (ProcRunType)
-- with the number of values summed
create function dbo.valtavansp_get_modeling_list_data_sum_resource_for_token(parid_run varchar, name_resource varchar,
    unit_measure varchar, procrun dbo.procruntype[])
returns table (sum_value double precision, count_value bigint)
language sql stable as $$
    select sum(w.value_param), count(*) from dbo.t_modeling_work_resource w
    where w.date_time = parid_run and w.mark_sum = 1
      and w.name_resource = valtavansp_get_modeling_list_data_sum_resource_for_token.name_resource
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_data_sum_resource_for_token.unit_measure, '')
      and w.id_proc in (select c.id_proc from unnest(procrun) c)
    group by w.token order by w.token
$$;

-- GET_MODELING_LIST_NONSUM_PARAM: the values of a parameter of an object of an operation of a process, one a token
create function dbo.valtavansp_get_modeling_list_nonsum_param(parid_run varchar, parid_proc bigint,
    parid_operation bigint, id_object bigint, name_param varchar, unit_measure varchar)
returns table (value_param double precision)
language sql stable as $$
    select w.value_param from dbo.t_modeling_work_param w
    where w.date_time = parid_run and w.id_proc = parid_proc and w.id_operation = parid_operation
      and w.id_object = valtavansp_get_modeling_list_nonsum_param.id_object
      and w.name_param = valtavansp_get_modeling_list_nonsum_param.name_param
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_nonsum_param.unit_measure, '')
    order by w.token, w.id_aux
$$;

-- GET_MODELING_LIST_NONSUM_RESOURCE: the values of a resource of an operation of a process, one a token
create function dbo.valtavansp_get_modeling_list_nonsum_resource(parid_run varchar, parid_proc bigint,
    parid_operation bigint, name_resource varchar, unit_measure varchar)
returns table (value_param double precision)
language sql stable as $$
    select w.value_param from dbo.t_modeling_work_resource w
    where w.date_time = parid_run and w.id_proc = parid_proc and w.id_operation = parid_operation
      and w.name_resource = valtavansp_get_modeling_list_nonsum_resource.name_resource
      and coalesce(w.unit_measure, '') = coalesce(valtavansp_get_modeling_list_nonsum_resource.unit_measure, '')
    order by w.token, w.id_aux
$$;

-- ===== Times of a chain and its static mode (Cl_REPORT_AUX_DOP, Cl_REPORT_AUX_DOP1, Cl_MODEL_AUXILIARY) =====
-- NULL where the run has no such step (the callers read it as 0).

-- F_TAKE_TIME_START_CHAIN: the start of a chain, the first arrival at its start event
create function dbo.f_take_time_start_chain(parid_run varchar, parid_event_start bigint) returns integer
language sql stable as $$ select min(a.int_time) from dbo.f_token_arrival(parid_run, parid_event_start) a $$;

-- F_TAKE_TIME_FINISH_CHAIN: the finish of a chain, the last end at its finish event
create function dbo.f_take_time_finish_chain(parid_run varchar, parid_event_finish bigint) returns integer
language sql stable as $$ select max(e.int_time) from dbo.f_token_end(parid_run, parid_event_finish) e $$;

-- F_TAKE_TIME_FINISH_CHAIN_NEW: the finish of the run, the last exit of a token from it
create function dbo.f_take_time_finish_chain_new(parid_run varchar) returns integer
language sql stable as $$ select max(x.int_time) from dbo.f_token_exit(parid_run) x $$;

-- F_TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN: the end of entering the static mode of a chain, the first end at
-- its finish event of a token that arrived at its start event
create function dbo.f_take_time_point_finish_enter_to_static_chain(parid_run varchar, parid_event_start bigint,
    parid_event_finish bigint) returns integer
language sql stable as $$
    select min(p.time_out) from dbo.f_token_pass(parid_run, parid_event_start, parid_event_finish) p
$$;

-- F_TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN: the start of exiting the static mode of a chain, the last arrival at its
-- start event of a token that ended at its finish event
create function dbo.f_take_time_point_exit_from_static_chain(parid_run varchar, parid_event_start bigint,
    parid_event_finish bigint) returns integer
language sql stable as $$
    select max(p.time_in) from dbo.f_token_pass(parid_run, parid_event_start, parid_event_finish) p
$$;

-- F_GET_COUNT_VIX_EVENT_CHAIN: how many times the finish event of a chain happened up to a time point
create function dbo.f_get_count_vix_event_chain(parid_run varchar, partime_point bigint, parid_event_fin bigint)
returns integer
language sql stable as $$
    select count(*)::integer from dbo.t_modeling_data d
    where d.date_time = parid_run and d.id_event = parid_event_fin and d.kind_event = '6' and d.int_time <= partime_point
$$;

-- GSP_GET_MIN_TIME_EVENT_FINISH_FOR_CHAIN: the first time the finish event of a chain happened (0 for never)
create function dbo.gsp_get_min_time_event_finish_for_chain(parid_run varchar, parid_event_finish bigint,
    out parreturn_min_time_for_event_finish integer)
language sql stable as $$
    select coalesce((select min(e.int_time) from dbo.f_token_end(parid_run, parid_event_finish) e), 0)
$$;

-- GSP_GET_TIME_VXOD_FIRST_TOKEN: the entry into the run of the first token that ended at the finish event (0 for none)
create function dbo.gsp_get_time_vxod_first_token(parid_run varchar, parid_event_finish bigint,
    out parreturn_time_first_token integer)
language sql stable as $$
    select coalesce((select n.int_time
                     from dbo.f_token_end(parid_run, parid_event_finish) e
                     join dbo.f_token_entry(parid_run) n on n.h_kod = e.h_kod
                     order by e.int_time, e.h_kod limit 1), 0)
$$;

-- ===== The process of an event's block (Cl_REPORT_AUX_DOP) =====

-- GET_ID_FIN_PROC_FOR_FIN_EVENT: the process of a (finish) event's block, 0 for no such block
create function dbo.valtavansp_get_id_fin_proc_for_fin_event(parid_fin_event bigint, out parid_proc bigint)
language sql stable as $$ select coalesce((select b.fk_id_bp from dbo.t_bo b where b.id_bo = parid_fin_event), 0) $$;

-- ===== The critical point of a run: the longest queue of a centre (Cl_REPORT_AUX_DOP) =====

-- GSP_GET_FOR_CRITICAL_POINT_DATA_HEADING: one row for the first record of the run's time line with the longest
-- queue: the name of its centre, the iteration then (the tokens that had entered the run by then), the exit of the
-- token that entered first, the end of entering the static mode (the first exit), the record's id; no row for a run
-- with no queue
create function dbo.gsp_get_for_critical_point_data_heading(parid_run varchar)
returns table (name_role text, num_iterazija integer, time_vihod_first_token integer,
               time_point_finish_enter_to_static_chain integer, id_aux_for_max_tail bigint)
language sql stable as $$
    select coalesce(m.short_name_post, p.name_post)::text,
           (select count(*)::integer from dbo.f_token_entry(parid_run) e where e.int_time <= t.time_point),
           (select x.int_time from dbo.f_token_entry(parid_run) e join dbo.f_token_exit(parid_run) x on x.h_kod = e.h_kod
            order by e.int_time, e.h_kod limit 1),
           (select min(x.int_time) from dbo.f_token_exit(parid_run) x),
           t.id_aux
    from dbo.t_modeling_time_line t
    left join dbo.t_modeling_post m on m.date_time = t.date_time and m.fk_id_post = t.id_role
    left join dbo.t_post p on p.id_post = t.id_role
    where t.date_time = parid_run and t.event_tail > 0
    order by t.event_tail desc, t.time_point, t.id_aux limit 1
$$;

-- GSP_GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN: the queue (ArrayOfEvent_from_queue_serialized) of a record of a time line
create function dbo.gsp_get_for_critical_point_list_tail_token(parid_aux_for_max_tail bigint)
returns table (xml_queue xml)
language sql stable as $$
    select t.xml_queue from dbo.t_modeling_time_line t where t.id_aux = parid_aux_for_max_tail
$$;

-- GSP_GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE: how long a token waited in the queues of a process in the run: each
-- time it joined one ('50') until it was taken ('-6'), or until the end of the run if it never was (0 for never)
create function dbo.gsp_get_for_critical_point_time_in_queue(parid_run varchar, parid_proc bigint, parh_kod integer,
    out partime_in_queue integer)
language sql stable as $$
    select coalesce(sum(coalesce((select t.int_time from dbo.t_modeling_data t
                                  where t.date_time = q.date_time and t.id_proc = q.id_proc and t.h_kod = q.h_kod
                                    and t.kind_event = '-6' and t.id_aux > q.id_aux
                                  order by t.id_aux limit 1), dbo.f_run_span(parid_run)) - q.int_time), 0)::integer
    from dbo.t_modeling_data q
    where q.date_time = parid_run and q.id_proc = parid_proc and q.h_kod = parh_kod and q.kind_event = '50'
$$;
