-- Process plans and graphs (CL_GRAPH_PROC): the names of the events (blocks) that the model and the plan builders
-- start from. The plans themselves are kept on t_plan (20_org_plan.sql) and built in the C# from the process and event
-- lists of 22_processes.sql.

-- GetNameEvent: the name of an event (block) of a process of the main plan. The caller casts the output to a string:
-- an event that is not one of the process is refused.
create function dbo.valtavansp_get_name_event_by_id(parfk_id_bp bigint, parid_bo bigint, out parname_event varchar)
language plpgsql as $$
begin
    select o.name_bo into parname_event
    from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
    where o.id_bo = parid_bo and o.fk_id_bp = parfk_id_bp and p.fk_id_sub_process is null;
    if not found then
        raise exception 'События с кодом % в процессе % нет', parid_bo, parfk_id_bp;
    end if;
end $$;

-- GetNameEventSubprocess: the same for an event of a procedure of a sub-process.
create function dbo.valtavansp_get_name_event_by_id_for_subprocess(parfk_id_bp bigint, parid_bo bigint,
    out parname_event varchar)
language plpgsql as $$
begin
    select o.name_bo into parname_event
    from dbo.t_bo o join dbo.t_bp p on p.id_bp = o.fk_id_bp
    where o.id_bo = parid_bo and o.fk_id_bp = parfk_id_bp and p.fk_id_sub_process is not null;
    if not found then
        raise exception 'События с кодом % в процедуре подпроцесса % нет', parid_bo, parfk_id_bp;
    end if;
end $$;

-- GetNameEventByIdEvent: the name of an event (block) by its id alone, of whatever process.
create function dbo.valtavansp_get_name_event_by_id_event(parid_bo bigint, out parname_event varchar)
language plpgsql as $$
begin
    select o.name_bo into parname_event from dbo.t_bo o where o.id_bo = parid_bo;
    if not found then
        raise exception 'События с кодом % нет', parid_bo;
    end if;
end $$;
