-- Run statistics of object parameters and resources (area I, MODEL_SUM_PARAM_FOR_REPORT and
-- Cl_MODEL_NONSUM_PARAM_FOR_REPORT): figures over the values that a modelling run sampled (area G's
-- t_modeling_work_param and t_modeling_work_resource: one row a sample of an operation of a process for a token,
-- mark_sum 1 for a summed parameter or resource), the chain of processes of a run's plan (t_modeling_head), and the
-- work list of processes (t_list_proc_run, area F's TableListProcRun).
-- A summed parameter (resource) adds up along a token's way: its figure for a token is the sum of its samples for that
-- token over the processes taken; MIN/MAX/AVG are taken over the tokens. A non-summed one is taken as it is sampled.
-- The readers of a figure (an output value) refuse a run that has no head; the readers of rows give none for it.

-- ===== helpers =====

-- MIN, MAX, AVG or SUM of values; 0 for none
create function dbo.ic_stat(parkind text, parvalues double precision[]) returns double precision
language sql immutable as $$
    select coalesce(case parkind when 'min' then min(v) when 'max' then max(v) when 'avg' then avg(v) else sum(v) end, 0)
    from unnest(parvalues) v
$$;

-- the processes of a table-valued parameter (an empty list for none)
create function dbo.ic_procs(procrun dbo.procruntype[]) returns bigint[]
language sql immutable as $$ select coalesce(array_agg(r.id_proc), '{}') from unnest(procrun) r $$;

-- a summed parameter of a run: the figure (parkind) over the tokens of the sums of its samples for each token, over
-- the processes parprocs (every process of the run for NULL)
create function dbo.ic_sum_param(parkind text, parid_run varchar, parname varchar, parunit varchar, parprocs bigint[])
returns double precision
language plpgsql stable as $$
begin
    perform dbo.f_check_run(parid_run);
    return (select dbo.ic_stat(parkind, array_agg(s.total)) from (
        select sum(m.value_param) total from dbo.t_modeling_work_param m
        where m.date_time = parid_run and m.mark_sum = 1 and m.name_param = parname
          and m.unit_measure is not distinct from parunit and (parprocs is null or m.id_proc = any (parprocs))
        group by m.token) s);
end $$;

-- the same for a summed resource of the operations
create function dbo.ic_sum_resource(parkind text, parid_run varchar, parname varchar, parunit varchar, parprocs bigint[])
returns double precision
language plpgsql stable as $$
begin
    perform dbo.f_check_run(parid_run);
    return (select dbo.ic_stat(parkind, array_agg(s.total)) from (
        select sum(m.value_param) total from dbo.t_modeling_work_resource m
        where m.date_time = parid_run and m.mark_sum = 1 and m.name_resource = parname
          and m.unit_measure is not distinct from parunit and (parprocs is null or m.id_proc = any (parprocs))
        group by m.token) s);
end $$;

-- a non-summed parameter of an object of an operation of a process in a run: the figure over its samples
create function dbo.ic_nonsum_param(parkind text, parid_run varchar, parid_proc bigint, parid_operation bigint,
    parid_object bigint, parname varchar, parunit varchar)
returns double precision
language plpgsql stable as $$
begin
    perform dbo.f_check_run(parid_run);
    return (select dbo.ic_stat(parkind, array_agg(m.value_param)) from dbo.t_modeling_work_param m
            where m.date_time = parid_run and m.mark_sum <> 1 and m.id_proc = parid_proc
              and m.id_operation = parid_operation and m.id_object = parid_object and m.name_param = parname
              and m.unit_measure is not distinct from parunit);
end $$;

-- a non-summed resource of an operation of a process in a run: the figure over its samples
create function dbo.ic_nonsum_resource(parkind text, parid_run varchar, parid_proc bigint, parid_operation bigint,
    parname varchar, parunit varchar)
returns double precision
language plpgsql stable as $$
begin
    perform dbo.f_check_run(parid_run);
    return (select dbo.ic_stat(parkind, array_agg(m.value_param)) from dbo.t_modeling_work_resource m
            where m.date_time = parid_run and m.mark_sum <> 1 and m.id_proc = parid_proc
              and m.id_operation = parid_operation and m.name_resource = parname
              and m.unit_measure is not distinct from parunit);
end $$;

-- ===== MODEL_SUM_PARAM_FOR_REPORT: summed parameters along a chain, over the tokens, resources of processes =====

-- GET_MIN/MAX/AVG_SUM_PARAM_FOR_CHAIN: a summed parameter over the processes of the chain (the ProcRun list)
create function dbo.valtavansp_get_min_sum_param_for_chain(parid_run varchar, name_param varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_param('min', $1, $2, $3, dbo.ic_procs($4)) $$;

create function dbo.valtavansp_get_max_sum_param_for_chain(parid_run varchar, name_param varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_param('max', $1, $2, $3, dbo.ic_procs($4)) $$;

create function dbo.valtavansp_get_avg_sum_param_for_chain(parid_run varchar, name_param varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_param('avg', $1, $2, $3, dbo.ic_procs($4)) $$;

-- GET_MIN/MAX/AVG_SUM_PARAM_FOR_CHAIN_TOKEN: a summed parameter over every process of the run
create function dbo.valtavansp_get_min_sum_param_for_chain_token(parid_run varchar, name_param varchar,
    unit_measure varchar, out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_param('min', $1, $2, $3, null) $$;

create function dbo.valtavansp_get_max_sum_param_for_chain_token(parid_run varchar, name_param varchar,
    unit_measure varchar, out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_param('max', $1, $2, $3, null) $$;

create function dbo.valtavansp_get_avg_sum_param_for_chain_token(parid_run varchar, name_param varchar,
    unit_measure varchar, out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_param('avg', $1, $2, $3, null) $$;

-- GET_MIN/MAX/AVG_SUM_RESOURCE_OPERATION_FOR_CHAIN: a summed resource over the processes of the list (ProcRun, its
-- H_KOD not used); GET_SUM_RESOURCE_OPERATION_FOR_CHAIN: its total over every token
create function dbo.valtavansp_get_min_sum_resource_operation_for_chain(parid_run varchar, name_resource varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_resource('min', $1, $2, $3, dbo.ic_procs($4)) $$;

create function dbo.valtavansp_get_max_sum_resource_operation_for_chain(parid_run varchar, name_resource varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_resource('max', $1, $2, $3, dbo.ic_procs($4)) $$;

create function dbo.valtavansp_get_avg_sum_resource_operation_for_chain(parid_run varchar, name_resource varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_resource('avg', $1, $2, $3, dbo.ic_procs($4)) $$;

create function dbo.valtavansp_get_sum_resource_operation_for_chain(parid_run varchar, name_resource varchar,
    unit_measure varchar, procrun dbo.procruntype[], out parreturn_value double precision)
language sql stable as $$ select dbo.ic_sum_resource('sum', $1, $2, $3, dbo.ic_procs($4)) $$;

-- GET_LIST_PROC_OF_MODELING_CHAIN: the processes of the run's plan (layer/proc, layer/event with idp, type and the
-- h_kod that ties an output event to the input event it launches) that lead to the event ID_EVENT_OUT: its process and
-- every process whose output launches one of them, in the order of the layers, each with the h_kod of its input event.
-- The caller drops the side branches that come before the process of ID_EVENT_IN; no rows when that process is not
-- one of them (or the plan has no event ID_EVENT_OUT).
create function dbo.valtavansp_get_list_proc_of_modeling_chain(parid_run varchar, parid_event_in bigint,
    parid_event_out bigint)
returns table (id_proc bigint, h_kod integer)
language sql stable as $$
    with recursive
    p as (select x.idp, x.layer, x.n from dbo.t_modeling_head h,
              xmltable('//layer/proc' passing h.plan_process_model
                       columns idp bigint path '@id', layer integer path '../@id', n for ordinality) x
          where h.date_time = parid_run),
    e as (select x.* from dbo.t_modeling_head h,
              xmltable('//layer/event' passing h.plan_process_model
                       columns id_event bigint path '@id', idp bigint path '@idp', type varchar path '@type',
                               kod integer path '@h_kod') x
          where h.date_time = parid_run),
    chain (idp) as (
        select e.idp from e where e.id_event = parid_event_out
        union
        select o.idp from chain c join e i on i.idp = c.idp and i.type = 'in'
                                  join e o on o.type = 'out' and o.kod = i.kod)
    select c.idp, (select min(i.kod) from e i where i.idp = c.idp and i.type = 'in')
    from chain c join (select p.idp, min(p.layer) layer, min(p.n) n from p group by p.idp) q on q.idp = c.idp
    where exists (select 1 from e where e.id_event = parid_event_in and e.idp in (select chain.idp from chain))
    order by q.layer, q.n
$$;

-- TRUNCATE_TableListProcRun: the work list of processes emptied
create function dbo.valtavansp_truncate_tablelistprocrun() returns void
language sql as $$ truncate dbo.t_list_proc_run restart identity $$;

-- INSERT_MODELING_TableListProcRun: a process with its code added to the work list
create function dbo.valtavansp_insert_modeling_tablelistprocrun(id_proc bigint, h_kod integer) returns void
language sql as $$ insert into dbo.t_list_proc_run (id_proc, h_kod) values ($1, $2) $$;

-- ===== Cl_MODEL_NONSUM_PARAM_FOR_REPORT: non-summed parameters and resources of a run =====

-- GET_LIST_PROC_FOR_NONSUM_PARAM(RESOURCE)_OF_RUN: the processes that the run sampled non-summed parameters
-- (resources) of: name, id
create function dbo.valtavansp_get_list_proc_for_nonsum_param_of_run(pardate_time varchar)
returns table (name_bp text, id_proc bigint)
language sql stable as $$
    select b.name_bp::text, m.id_proc
    from (select distinct w.id_proc from dbo.t_modeling_work_param w where w.date_time = $1 and w.mark_sum <> 1) m
    left join dbo.t_bp b on b.id_bp = m.id_proc
    order by b.name_bp, m.id_proc
$$;

create function dbo.valtavansp_get_list_proc_for_nonsum_resource_of_run(pardate_time varchar)
returns table (name_bp text, id_proc bigint)
language sql stable as $$
    select b.name_bp::text, m.id_proc
    from (select distinct w.id_proc from dbo.t_modeling_work_resource w where w.date_time = $1 and w.mark_sum <> 1) m
    left join dbo.t_bp b on b.id_bp = m.id_proc
    order by b.name_bp, m.id_proc
$$;

-- GET_LIST_OPERATION_PROC_FOR_NONSUM_PARAM(RESOURCE)_OF_RUN: the operations of a process that the run sampled
-- non-summed parameters (resources) of: name, id
create function dbo.valtavansp_get_list_operation_proc_for_nonsum_param_of_run(pardate_time varchar, id_proc bigint)
returns table (name_bo text, id_operation bigint)
language sql stable as $$
    select b.name_bo::text, m.id_operation
    from (select distinct w.id_operation from dbo.t_modeling_work_param w
          where w.date_time = $1 and w.id_proc = $2 and w.mark_sum <> 1) m
    left join dbo.t_bo b on b.id_bo = m.id_operation
    order by b.name_bo, m.id_operation
$$;

create function dbo.valtavansp_get_list_operation_proc_for_nonsum_resource_of_run(pardate_time varchar, id_proc bigint)
returns table (name_bo text, id_operation bigint)
language sql stable as $$
    select b.name_bo::text, m.id_operation
    from (select distinct w.id_operation from dbo.t_modeling_work_resource w
          where w.date_time = $1 and w.id_proc = $2 and w.mark_sum <> 1) m
    left join dbo.t_bo b on b.id_bo = m.id_operation
    order by b.name_bo, m.id_operation
$$;

-- GET_LIST_OBJECT_OPERATION_FOR_NONSUM_PARAM_OF_RUN: the objects (nodes of an object's tree) of an operation that the
-- run sampled non-summed parameters of: the node's name, its id
create function dbo.valtavansp_get_list_object_operation_for_nonsum_param_of_run(pardate_time varchar,
    id_operation bigint)
returns table (name_object text, id_object bigint)
language sql stable as $$
    select (xpath(format('//vroot[@id="%s"]/@Name', m.id_object), o.structure))[1]::text, m.id_object
    from (select distinct w.id_main_object, w.id_object from dbo.t_modeling_work_param w
          where w.date_time = $1 and w.id_operation = $2 and w.mark_sum <> 1) m
    left join dbo.t_object_operation o on o.id_object = m.id_main_object
    order by 1, 2
$$;

-- GET_LIST_NONSUM_PARAM_OBJECT_FOR_OPERATION_RUN: the non-summed parameters of an object of an operation that the run
-- sampled: name, unit
create function dbo.valtavansp_get_list_nonsum_param_object_for_operation_run(pardate_time varchar,
    id_operation bigint, id_object bigint)
returns table (name_param text, unit_measure text)
language sql stable as $$
    select distinct w.name_param::text, w.unit_measure::text from dbo.t_modeling_work_param w
    where w.date_time = $1 and w.id_operation = $2 and w.id_object = $3 and w.mark_sum <> 1
    order by 1, 2
$$;

-- GET_LIST_NONSUM_RESOURCE_FOR_OPERATION_RUN: the non-summed resources of an operation that the run sampled: name, unit
create function dbo.valtavansp_get_list_nonsum_resource_for_operation_run(pardate_time varchar, id_operation bigint)
returns table (name_resource text, unit_measure text)
language sql stable as $$
    select distinct w.name_resource::text, w.unit_measure::text from dbo.t_modeling_work_resource w
    where w.date_time = $1 and w.id_operation = $2 and w.mark_sum <> 1
    order by 1, 2
$$;

-- GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN: how many non-summed parameters (object, name, unit) the run sampled for an
-- operation of a process; 0: nothing of the operation to report
create function dbo.valtavansp_get_count_operation_for_nonsum_param_run(parid_run varchar, parid_proc bigint,
    parid_operation bigint, out parreturn_count integer)
language sql stable as $$
    select count(*)::integer from (
        select distinct w.id_object, w.name_param, w.unit_measure from dbo.t_modeling_work_param w
        where w.date_time = parid_run and w.id_proc = parid_proc and w.id_operation = parid_operation
          and w.mark_sum <> 1) s
$$;

-- GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN: how many non-summed resources (name, unit) the run sampled for an
-- operation of a process
create function dbo.valtavansp_get_count_operation_for_nonsum_resource_run(parid_run varchar, parid_proc bigint,
    parid_operation bigint, out parreturn_count integer)
language sql stable as $$
    select count(*)::integer from (
        select distinct w.name_resource, w.unit_measure from dbo.t_modeling_work_resource w
        where w.date_time = parid_run and w.id_proc = parid_proc and w.id_operation = parid_operation
          and w.mark_sum <> 1) s
$$;

-- GET_AVG/MAX/MIN_NONSUM_PARAM_FOR_OBJECT_OPERATION: a non-summed parameter of an object of an operation
create function dbo.valtavansp_get_avg_nonsum_param_for_object_operation(parid_run varchar, parid_proc bigint,
    parid_operation bigint, id_object bigint, name_param varchar, unit_measure varchar,
    out parreturn_value double precision)
language sql stable as $$ select dbo.ic_nonsum_param('avg', $1, $2, $3, $4, $5, $6) $$;

create function dbo.valtavansp_get_max_nonsum_param_for_object_operation(parid_run varchar, parid_proc bigint,
    parid_operation bigint, id_object bigint, name_param varchar, unit_measure varchar,
    out parreturn_value double precision)
language sql stable as $$ select dbo.ic_nonsum_param('max', $1, $2, $3, $4, $5, $6) $$;

create function dbo.valtavansp_get_min_nonsum_param_for_object_operation(parid_run varchar, parid_proc bigint,
    parid_operation bigint, id_object bigint, name_param varchar, unit_measure varchar,
    out parreturn_value double precision)
language sql stable as $$ select dbo.ic_nonsum_param('min', $1, $2, $3, $4, $5, $6) $$;

-- GET_AVG/MAX/MIN_NONSUM_RESOURCE_FOR_OPERATION: a non-summed resource of an operation (the MIN one is called
-- ..._FOR_OBJECT_OPERATION by the C#, with the same parameters)
create function dbo.valtavansp_get_avg_nonsum_resource_for_operation(parid_run varchar, parid_proc bigint,
    parid_operation bigint, name_resource varchar, unit_measure varchar, out parreturn_value double precision)
language sql stable as $$ select dbo.ic_nonsum_resource('avg', $1, $2, $3, $4, $5) $$;

create function dbo.valtavansp_get_max_nonsum_resource_for_operation(parid_run varchar, parid_proc bigint,
    parid_operation bigint, name_resource varchar, unit_measure varchar, out parreturn_value double precision)
language sql stable as $$ select dbo.ic_nonsum_resource('max', $1, $2, $3, $4, $5) $$;

create function dbo.valtavansp_get_min_nonsum_resource_for_object_operation(parid_run varchar, parid_proc bigint,
    parid_operation bigint, name_resource varchar, unit_measure varchar, out parreturn_value double precision)
language sql stable as $$ select dbo.ic_nonsum_resource('min', $1, $2, $3, $4, $5) $$;
