-- Chains of processes in a modelling run (area I, Cl_MODEL_GRAF_CHAIN): the tokens that reached a finish event, the
-- events and processes that a token went through, the roles of a chain with their loads, the number of chain runs,
-- the finished events, the times in the queues of the centres and of the bunkers, the start event of the whole process.
-- They read the rows of a run (area H: t_modeling_data, t_modeling_post, t_modeling_head; 00_schema.sql says what each
-- KIND_EVENT means). A chain ends at an end event (kind '6' rows with that event); its tokens are those that reached it.

-- ===== helpers =====

-- the tokens of a run that reached the end event PARID_EVENT_FIN, with the time they reached the start event (their
-- first arrival there before the end: '4'/'5', or '11' for the entry into a sub-process) and the time they reached the
-- end. With no start event (NULL or 0) a token's first arrival in the run is its start.
create function dbo.f_chain_token(parid_run varchar, parid_event_start bigint, parid_event_fin bigint)
returns table (h_kod integer, time_in integer, time_out integer, id_aux_out bigint)
language sql stable as $$
    select f.h_kod, min(a.int_time), min(f.int_time), min(f.id_aux)
    from dbo.t_modeling_data f
    join dbo.t_modeling_data a on a.date_time = f.date_time and a.h_kod = f.h_kod and a.id_aux < f.id_aux
        and a.kind_event in ('4', '5', '11') and (coalesce(parid_event_start, 0) = 0 or a.id_event = parid_event_start)
    where f.date_time = parid_run and f.kind_event = '6' and f.id_event = parid_event_fin
    group by f.h_kod
$$;

-- the seconds of a span of work that fall within the interval [PARFROM, PARTO] of the run
create function dbo.f_chain_overlap(partime_start integer, partime_end integer, parfrom bigint, parto bigint)
returns bigint
language sql immutable as $$ select greatest(0, least(partime_end, parto) - greatest(partime_start, parfrom)) $$;

-- the workplaces of a centre in a run: as the run wrote its centre (t_modeling_post), else those of the post now
create function dbo.f_chain_vacancy(parid_run varchar, parid_role bigint) returns integer
language sql stable as $$
    select coalesce((select m.number_vacancy from dbo.t_modeling_post m
                     where m.date_time = parid_run and m.fk_id_post = parid_role),
                    (select p.number_vacancy from dbo.t_post p where p.id_post = parid_role))
$$;

-- ===== The processes of a chain =====

-- CHAIN_GET_LIST_TOKEN_ON_FINISH: the tokens that reached the end event, in their order
create function dbo.valtavansp_chain_get_list_token_on_finish(parid_run varchar, parid_event_fin bigint)
returns table (h_kod integer)
language sql stable as $$
    select distinct d.h_kod from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event = '6' and d.id_event = parid_event_fin
    order by d.h_kod
$$;

-- CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN: the events that a token reached, in the order of the run: its arrivals at
-- input events ('4', '5'), its entries into sub-processes ('11') and the end events of its processes ('6'), each with
-- the process, the centre (role) and the process's name
create function dbo.valtavansp_chain_get_list_event_proc_role_by_token(parid_run varchar, parid_token integer)
returns table (id_event bigint, id_proc bigint, id_role bigint, name_proc text)
language sql stable as $$
    select d.id_event, d.id_proc, coalesce(d.id_role, 0), coalesce(d.name_proc, '')::text
    from dbo.t_modeling_data d
    where d.date_time = parid_run and d.h_kod = parid_token and d.kind_event in ('4', '5', '11', '6')
    order by d.id_aux
$$;

-- GET_LIST_PROC_ALL_CHAIN: every process that the tokens which reached the end event went through on their way there,
-- once, in the order the run first reached it
create function dbo.valtavansp_get_list_proc_all_chain(parid_run varchar, parid_event_fin bigint)
returns table (id_proc bigint)
language sql stable as $$
    select d.id_proc
    from dbo.t_modeling_data d
    join dbo.f_chain_token(parid_run, null, parid_event_fin) t on t.h_kod = d.h_kod and d.id_aux <= t.id_aux_out
    where d.date_time = parid_run and d.id_proc is not null
    group by d.id_proc
    order by min(d.id_aux)
$$;

-- ===== Roles of a chain and their loads =====

-- GET_NAME_VACANCY_ROLE_BY_ID_BP: the post of a process as "name#@$vacancies#@$id#@$pay#@$pay up" (the pay as
-- F_TAKE_PAY_ROLE gives it); refuses a process that is not there or has no post
create function dbo.valtavansp_get_name_vacancy_role_by_id_bp(parid_bp bigint, out parname_role_vacancy varchar)
language plpgsql as $$
begin
    select r.name_post || '#@$' || r.number_vacancy || '#@$' || r.id_post || '#@$'
           || replace(dbo.f_take_pay_role(r.id_post), '=', '#@$')
    into parname_role_vacancy
    from dbo.t_bp p join dbo.t_post r on r.id_post = p.fk_id_post
    where p.id_bp = parid_bp;
    if parname_role_vacancy is null then
        raise exception 'Процесса % с должностью нет', parid_bp;
    end if;
end $$;

-- GET_MODELING_ZAGRUZKA_ROLE_CHAIN: the seconds that the workplaces of a role worked for the chain from the start event
-- to the end event: the work of the chain's tokens at the role's centre between their start and their end
create function dbo.valtavansp_get_modeling_zagruzka_role_chain(parid_run varchar, parid_role bigint,
    parid_event_start bigint, parid_event_finish bigint, out parreturn_zagruzka integer)
language sql stable as $$
    select coalesce(sum(w.time_end - w.time_start), 0)::integer
    from dbo.f_chain_token(parid_run, parid_event_start, parid_event_finish) t
    join dbo.f_token_work(parid_run) w on w.h_kod = t.h_kod
    where w.id_role = parid_role and w.time_start >= t.time_in and w.time_end <= t.time_out
$$;

-- DOC_MODEL_ZAGRUZKA_ROLE_CHAIN_NEW: the roles (posts) of the processes of a list (ProcRunType), in the list's order,
-- with the post's name, the workplaces of its centre in the run and the seconds they worked on those processes within
-- the static regime [START, FINISH] of the run
create function dbo.doc_model_zagruzka_role_chain_new(parid_run varchar, parpoint_start_static_mode bigint,
    parpoint_finish_static_mode bigint, procrun dbo.procruntype[])
returns table (id_role bigint, position_name text, count_vacancy integer, count_roll integer)
language sql stable as $$
    with list as (select r.id_proc, min(r.n) as n from unnest(procrun) with ordinality r(id_proc, h_kod, n)
                  group by r.id_proc),
         roles as (select p.fk_id_post as id_role, min(l.n) as n from list l join dbo.t_bp p on p.id_bp = l.id_proc
                   where p.fk_id_post is not null group by p.fk_id_post)
    select o.id_role, coalesce(r.name_post, m.short_name_post)::text, dbo.f_chain_vacancy(parid_run, o.id_role),
           coalesce((select sum(dbo.f_chain_overlap(w.time_start, w.time_end, parpoint_start_static_mode,
                                                    parpoint_finish_static_mode))
                     from dbo.f_token_work(parid_run) w
                     where w.id_role = o.id_role and w.id_proc in (select l.id_proc from list l)), 0)::integer
    from roles o
    left join dbo.t_post r on r.id_post = o.id_role
    left join dbo.t_modeling_post m on m.date_time = parid_run and m.fk_id_post = o.id_role
    order by o.n
$$;

-- DOC_MODEL_ZAGRUZKA_ROLE_CHAIN_BEST: the roles that worked for the tokens which reached the end event (on their way
-- there: in the processes of the run's plan that lead to the end event, and in the procedures of the sub-processes that
-- those call; a token that forks also works in processes that lead elsewhere), in the order they first worked, with the
-- post's name, its kind of pay (t_post.salary_type), the workplaces of its centre in the run and the seconds they
-- worked for those tokens within the static regime [START, FINISH]
create function dbo.doc_model_zagruzka_role_chain_best(parid_run varchar, parpoint_start_static_mode bigint,
    parpoint_finish_static_mode bigint, parid_event_finish bigint)
returns table (id_role bigint, position_name text, salary_type integer, count_vacancy integer, count_roll integer)
language sql stable as $$
    with recursive
    ev as (select * from dbo.f_run_plan_event(parid_run)),
    lead_to (id_proc) as (
        select e.id_proc from ev e where e.type_event = 'out' and e.id_event = parid_event_finish
        union
        select o.id_proc from lead_to l join ev i on i.id_proc = l.id_proc and i.type_event = 'in'
        join ev o on o.type_event = 'out' and o.h_kod = i.h_kod),
    way (id_proc) as (
        select l.id_proc from lead_to l
        union
        select p.id_bp from way c join dbo.t_subprocess s on s.name_sub_process = dbo.f_subprocess_called(c.id_proc)
        join dbo.t_bp p on p.fk_id_sub_process = s.id_sub_process)
    select w.id_role, coalesce(r.name_post, m.short_name_post)::text, r.salary_type,
           dbo.f_chain_vacancy(parid_run, w.id_role),
           sum(dbo.f_chain_overlap(w.time_start, w.time_end, parpoint_start_static_mode, parpoint_finish_static_mode))::integer
    from dbo.f_chain_token(parid_run, null, parid_event_finish) t
    join dbo.f_token_work(parid_run) w on w.h_kod = t.h_kod and w.time_end <= t.time_out
        and w.id_proc in (select y.id_proc from way y)
    left join dbo.t_post r on r.id_post = w.id_role
    left join dbo.t_modeling_post m on m.date_time = parid_run and m.fk_id_post = w.id_role
    group by w.id_role, r.name_post, m.short_name_post, r.salary_type
    order by min(w.time_start), w.id_role
$$;

-- GET_CHAIN_COUNT_VIX_EVENT: how many times the chain was run through: the tokens that passed the start event and
-- reached the end event
create function dbo.valtavansp_get_chain_count_vix_event(parid_run varchar, parid_event_start bigint,
    parid_event_fin bigint, out parreturn_count_event integer)
language sql stable as $$
    select count(*)::integer from dbo.f_chain_token(parid_run, parid_event_start, parid_event_fin)
$$;

-- GET_COUNT_FIN_EVENT_FOR_REPORT: how many times an end event happened in the run
create function dbo.valtavansp_get_count_fin_event_for_report(parid_run varchar, parid_fin_event bigint,
    out parreturn_count integer)
language sql stable as $$
    select count(*)::integer from dbo.t_modeling_data d
    where d.date_time = parid_run and d.kind_event = '6' and d.id_event = parid_fin_event
$$;

-- ===== Times in the queues =====

-- the waits in the queues of the centres of a run: a token put into the queue ('50') until a workplace took it ('-6',
-- the first that follows for the same token and process); a token still waiting when the run ended is not counted
create function dbo.f_chain_queue_wait(parid_run varchar) returns table (time_wait integer)
language sql stable as $$
    select t.int_time - q.int_time
    from dbo.t_modeling_data q
    cross join lateral (select s.int_time from dbo.t_modeling_data s
                        where s.date_time = q.date_time and s.h_kod = q.h_kod and s.id_proc = q.id_proc
                          and s.kind_event = '-6' and s.id_aux > q.id_aux
                        order by s.id_aux limit 1) t
    where q.date_time = parid_run and q.kind_event = '50'
$$;

-- the waits in the bunkers of a run: a token entered a bunker ('70') until the bunker let it go with its full batch
-- ('72', the first that follows for the same token and bunker process)
create function dbo.f_chain_bunker_wait(parid_run varchar) returns table (time_wait integer)
language sql stable as $$
    select t.int_time - q.int_time
    from dbo.t_modeling_data q
    cross join lateral (select s.int_time from dbo.t_modeling_data s
                        where s.date_time = q.date_time and s.h_kod = q.h_kod and s.id_proc = q.id_proc
                          and s.kind_event = '72' and s.id_aux > q.id_aux
                        order by s.id_aux limit 1) t
    where q.date_time = parid_run and q.kind_event = '70'
$$;

-- GET_AVG/MIN/MAX_TIME_QUEUE_CHAIN and _BUNKER: the mean (rounded), the least and the longest of those waits, in the
-- run's units; 0 for a run where no token waited
create function dbo.valtavansp_get_avg_time_queue_chain(parid_run varchar, out parreturn_value integer)
language sql stable as $$ select coalesce(round(avg(w.time_wait)), 0)::integer from dbo.f_chain_queue_wait(parid_run) w $$;

create function dbo.valtavansp_get_min_time_queue_chain(parid_run varchar, out parreturn_value integer)
language sql stable as $$ select coalesce(min(w.time_wait), 0) from dbo.f_chain_queue_wait(parid_run) w $$;

create function dbo.valtavansp_get_max_time_queue_chain(parid_run varchar, out parreturn_value integer)
language sql stable as $$ select coalesce(max(w.time_wait), 0) from dbo.f_chain_queue_wait(parid_run) w $$;

create function dbo.valtavansp_get_avg_time_queue_bunker(parid_run varchar, out parreturn_value integer)
language sql stable as $$ select coalesce(round(avg(w.time_wait)), 0)::integer from dbo.f_chain_bunker_wait(parid_run) w $$;

create function dbo.valtavansp_get_min_time_queue_bunker(parid_run varchar, out parreturn_value integer)
language sql stable as $$ select coalesce(min(w.time_wait), 0) from dbo.f_chain_bunker_wait(parid_run) w $$;

create function dbo.valtavansp_get_max_time_queue_bunker(parid_run varchar, out parreturn_value integer)
language sql stable as $$ select coalesce(max(w.time_wait), 0) from dbo.f_chain_bunker_wait(parid_run) w $$;

-- ===== The whole process =====

-- GET_ID_START_EVENT_TOTAL_PROCESS: the start event of the whole process of a run (by the run's id); 0 for no such run
create function dbo.valtavansp_get_id_start_event_total_process(parid_modeling bigint,
    out parid_start_event_total_process bigint)
language sql stable as $$
    select coalesce((select h.id_start_event_total_process from dbo.t_modeling_head h
                     where h.id_modeling = parid_modeling), 0)
$$;
