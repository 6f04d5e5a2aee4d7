-- Attributes of the blocks of a process by kind (tables tattrib_*, 00_schema.sql), the day-scale variants (DAY_*),
-- the renaming of processes and blocks, and the product's version.
-- Writers: RETURN_COD 0 written (a block's first write adds its row), 1 no such block (nothing written).
-- Readers: one row, or none when the block has no attributes of that kind.

-- ===== helpers =====

-- a block's new name (t_bo.name_bo; a name not sent keeps the old one): 0 renamed, 1 no such block
create function dbo.f_rename_block(parid_bo bigint, parname_bo varchar) returns integer
language sql as $$
    with u as (update dbo.t_bo set name_bo = coalesce(parname_bo, name_bo) where id_bo = parid_bo returning 1)
    select case when exists (select from u) then 0 else 1 end
$$;

-- a duration as TimeSpan ticks (100 ns) and back
create function dbo.f_ticks_of(parinterval interval) returns bigint
language sql immutable as $$ select round(extract(epoch from parinterval) * 10000000)::bigint $$;

create function dbo.f_interval_of(particks bigint) returns interval
language sql immutable as $$ select make_interval(secs => particks::numeric / 10000000) $$;

-- renames the block and writes the common attributes of a kind that has no others (tattrib_sync and its likes)
create function dbo.f_write_common_attrib(partable varchar, parid_bo bigint, parname_bo varchar,
    parshort_name_bo varchar, parkod_bo varchar, parnumber_operation integer, pardescription varchar)
returns integer
language plpgsql as $$
begin
    if dbo.f_rename_block(parid_bo, parname_bo) <> 0 then
        return 1;
    end if;
    execute format('insert into dbo.%I (id_bo, short_name_bo, kod_bo, number_operation, description)
                    values ($1, $2, $3, $4, $5)
                    on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
                        number_operation = excluded.number_operation, description = excluded.description', partable)
    using parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription;
    return 0;
end $$;

-- the common attributes of such a kind: NAME_BO, SHORT_NAME_BO, KOD_BO, NUMBER_OPERATION, DESCRIPTION
create function dbo.f_take_common_attrib(partable varchar, parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language plpgsql as $$
begin
    return query execute format('select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description
                                 from dbo.%I a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = $1', partable)
    using parid_bo;
end $$;

-- ===== operation (tattrib_bo) =====

-- the operation's attributes written, its durations as intervals: 0 written, 1 no such block
create function dbo.f_write_attrib_bo(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar, parkod_bo varchar,
    parnumber_operation integer, pardescription varchar, parmin_time interval, parmax_time interval) returns integer
language plpgsql as $$
begin
    if dbo.f_rename_block(parid_bo, parname_bo) <> 0 then
        return 1;
    end if;
    insert into dbo.tattrib_bo (id_bo, short_name_bo, kod_bo, number_operation, description, min_time, max_time)
    values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, parmin_time, parmax_time)
    on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
        number_operation = excluded.number_operation, description = excluded.description,
        min_time = excluded.min_time, max_time = excluded.max_time;
    return 0;
end $$;

-- WriteBD.UPDATE_TATTRIB_BO
create function dbo.valtavansp_update_tattrib_bo(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time time, parmax_time time,
    out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_bo(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription,
                                 parmin_time, parmax_time)
$$;

-- Cl_OBMEN_DAY.UPDATE_TATTRIB_BO_DAY: the same with the durations in ticks
create function dbo.day_update_tattrib_bo(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time_day bigint,
    parmax_time_day bigint, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_bo(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription,
                                 dbo.f_interval_of(parmin_time_day), dbo.f_interval_of(parmax_time_day))
$$;

-- the operation's link to an object of area G (kind: input, output, norm, instrument), its id and name kept as given
create function dbo.f_link_operation(parkind varchar, parid_bo bigint, parid_object bigint, parname_object varchar)
returns integer
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bo where id_bo = parid_bo) then
        return 1;
    end if;
    insert into dbo.tattrib_bo (id_bo) values (parid_bo) on conflict (id_bo) do nothing;
    update dbo.tattrib_bo set
        fk_id_input_object = case when parkind = 'INPUT' then parid_object else fk_id_input_object end,
        name_input_object = case when parkind = 'INPUT' then parname_object else name_input_object end,
        fk_id_output_object = case when parkind = 'OUTPUT' then parid_object else fk_id_output_object end,
        name_output_object = case when parkind = 'OUTPUT' then parname_object else name_output_object end,
        fk_id_norm_object = case when parkind = 'NORM' then parid_object else fk_id_norm_object end,
        name_norm_object = case when parkind = 'NORM' then parname_object else name_norm_object end,
        fk_id_instrumment_object = case when parkind = 'INSTRUMENT' then parid_object else fk_id_instrumment_object end,
        instrument = case when parkind = 'INSTRUMENT' then parname_object else instrument end
    where id_bo = parid_bo;
    return 0;
end $$;

-- WriteBD.UPDATE_TATTRIB_BO_FOR_ID_INPUT/OUTPUT/NORM/INSTRUMENT
create function dbo.valtavansp_update_tattrib_bo_for_id_input(parid_bo bigint, parfk_id_input_object bigint,
    parname_input_object varchar, out parreturn_cod integer)
language sql as $$ select dbo.f_link_operation('INPUT', parid_bo, parfk_id_input_object, parname_input_object) $$;

create function dbo.valtavansp_update_tattrib_bo_for_id_output(parid_bo bigint, parfk_id_output_object bigint,
    parname_output_object varchar, out parreturn_cod integer)
language sql as $$ select dbo.f_link_operation('OUTPUT', parid_bo, parfk_id_output_object, parname_output_object) $$;

create function dbo.valtavansp_update_tattrib_bo_for_id_norm(parid_bo bigint, parfk_id_norm_object bigint,
    parname_norm_object varchar, out parreturn_cod integer)
language sql as $$ select dbo.f_link_operation('NORM', parid_bo, parfk_id_norm_object, parname_norm_object) $$;

create function dbo.valtavansp_update_tattrib_bo_for_id_instrument(parid_bo bigint, parfk_id_instrumment_object bigint,
    parinstrument varchar, out parreturn_cod integer)
language sql as $$ select dbo.f_link_operation('INSTRUMENT', parid_bo, parfk_id_instrumment_object, parinstrument) $$;

-- ReadBD.TAKE_ATTRIB_BO: a row that only links have written yet gives empty texts and number 0
create function dbo.valtavansp_take_attrib_bo(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               min_time time, max_time time)
language sql as $$
    select b.name_bo, coalesce(a.short_name_bo, ''), coalesce(a.kod_bo, ''), coalesce(a.number_operation, 0),
           a.description, a.min_time::time, a.max_time::time
    from dbo.tattrib_bo a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- Cl_OBMEN_DAY.TAKE_ATTRIB_BO_DAY: the same with the durations in ticks
create function dbo.day_take_attrib_bo(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               min_time_day bigint, max_time_day bigint)
language sql as $$
    select b.name_bo, coalesce(a.short_name_bo, ''), coalesce(a.kod_bo, ''), coalesce(a.number_operation, 0),
           a.description, dbo.f_ticks_of(a.min_time), dbo.f_ticks_of(a.max_time)
    from dbo.tattrib_bo a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ReadBD.TAKE_ATTRIB_BO_TIME (and _SUBPROCESS): MIN_TIME, MAX_TIME
create function dbo.valtavansp_take_attrib_bo_time(parid_bo bigint) returns table (min_time time, max_time time)
language sql as $$ select a.min_time::time, a.max_time::time from dbo.tattrib_bo a where a.id_bo = parid_bo $$;

-- ===== bunker (tattrib_bunker) =====

-- the bunker's attributes written, its durations as intervals: 0 written, 1 no such block
create function dbo.f_write_attrib_bunker(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time interval, parmax_time interval,
    parnumber_order_collect integer) returns integer
language plpgsql as $$
begin
    if dbo.f_rename_block(parid_bo, parname_bo) <> 0 then
        return 1;
    end if;
    insert into dbo.tattrib_bunker (id_bo, short_name_bo, kod_bo, number_operation, description, min_time, max_time,
                                    number_order_collect)
    values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, parmin_time, parmax_time,
            parnumber_order_collect)
    on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
        number_operation = excluded.number_operation, description = excluded.description,
        min_time = excluded.min_time, max_time = excluded.max_time,
        number_order_collect = excluded.number_order_collect;
    return 0;
end $$;

-- WriteBD.UPDATE_TATTRIB_BUNKER
create function dbo.valtavansp_update_tattrib_bunker(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time time, parmax_time time,
    parnumber_order_collect integer, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_bunker(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation,
                                     pardescription, parmin_time, parmax_time, parnumber_order_collect)
$$;

-- Cl_OBMEN_DAY.UPDATE_TATTRIB_BUNKER_DAY
create function dbo.day_update_tattrib_bunker(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time_day bigint,
    parmax_time_day bigint, parnumber_order_collect integer, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_bunker(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation,
                                     pardescription, dbo.f_interval_of(parmin_time_day),
                                     dbo.f_interval_of(parmax_time_day), parnumber_order_collect)
$$;

-- ReadDB.TAKE_ATTRIB_BUNKER
create function dbo.valtavansp_take_attrib_bunker(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               min_time time, max_time time, number_order_collect integer)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, a.min_time::time, a.max_time::time,
           a.number_order_collect
    from dbo.tattrib_bunker a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- Cl_OBMEN_DAY.TAKE_ATTRIB_BUNKER_DAY
create function dbo.day_take_attrib_bunker(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               min_time_day bigint, max_time_day bigint, number_order_collect integer)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, dbo.f_ticks_of(a.min_time),
           dbo.f_ticks_of(a.max_time), a.number_order_collect
    from dbo.tattrib_bunker a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ===== decision (tattrib_if) =====

-- the decision's attributes written, its durations as intervals: 0 written, 1 no such block
create function dbo.f_write_attrib_if(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar, parkod_bo varchar,
    parnumber_operation integer, pardescription varchar, parmin_time interval, parmax_time interval,
    parprobability_yes integer) returns integer
language plpgsql as $$
begin
    if dbo.f_rename_block(parid_bo, parname_bo) <> 0 then
        return 1;
    end if;
    insert into dbo.tattrib_if (id_bo, short_name_bo, kod_bo, number_operation, description, min_time, max_time,
                                probability_yes)
    values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, parmin_time, parmax_time,
            parprobability_yes)
    on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
        number_operation = excluded.number_operation, description = excluded.description,
        min_time = excluded.min_time, max_time = excluded.max_time, probability_yes = excluded.probability_yes;
    return 0;
end $$;

-- WriteBD.UPDATE_TATTRIB_IF
create function dbo.valtavansp_update_tattrib_if(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time time, parmax_time time,
    parprobability_yes integer, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_if(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription,
                                 parmin_time, parmax_time, parprobability_yes)
$$;

-- Cl_OBMEN_DAY.UPDATE_TATTRIB_IF_DAY
create function dbo.day_update_tattrib_if(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parmin_time_day bigint,
    parmax_time_day bigint, parprobability_yes integer, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_if(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription,
                                 dbo.f_interval_of(parmin_time_day), dbo.f_interval_of(parmax_time_day),
                                 parprobability_yes)
$$;

-- ReadBD.TAKE_ATTRIB_IF
create function dbo.valtavansp_take_attrib_if(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               min_time time, max_time time, probability_yes integer)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, a.min_time::time, a.max_time::time,
           a.probability_yes
    from dbo.tattrib_if a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ReadBD.TAKE_ATTRIB_IF_TIME: MIN_TIME, MAX_TIME, PROBABILITY_YES
create function dbo.valtavansp_take_attrib_if_time(parid_bo bigint)
returns table (min_time time, max_time time, probability_yes integer)
language sql as $$
    select a.min_time::time, a.max_time::time, a.probability_yes from dbo.tattrib_if a where a.id_bo = parid_bo
$$;

-- Cl_OBMEN_DAY.TAKE_ATTRIB_IF_DAY
create function dbo.day_take_attrib_if(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               min_time_day bigint, max_time_day bigint, probability_yes integer)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, dbo.f_ticks_of(a.min_time),
           dbo.f_ticks_of(a.max_time), a.probability_yes
    from dbo.tattrib_if a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ===== loop, queue condition, zero block =====

-- WriteBD.UPDATE_TATTRIB_LOOP
create function dbo.valtavansp_update_tattrib_loop(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parname_param varchar,
    parvalue_param integer, out parreturn_cod integer)
language plpgsql as $$
begin
    parreturn_cod := dbo.f_rename_block(parid_bo, parname_bo);
    if parreturn_cod = 0 then
        insert into dbo.tattrib_loop (id_bo, short_name_bo, kod_bo, number_operation, description, name_param, value_param)
        values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, parname_param, parvalue_param)
        on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
            number_operation = excluded.number_operation, description = excluded.description,
            name_param = excluded.name_param, value_param = excluded.value_param;
    end if;
end $$;

-- ReadBD.TAKE_ATTRIB_LOOP
create function dbo.valtavansp_take_attrib_loop(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               name_param varchar, value_param integer)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, a.name_param, a.value_param
    from dbo.tattrib_loop a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- WriteBD.UPDATE_TATTRIB_IF_QUEUE
create function dbo.valtavansp_update_tattrib_if_queue(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, parid_role bigint,
    parmax_value_queue integer, parmin_value_queue integer, out parreturn_cod integer)
language plpgsql as $$
begin
    parreturn_cod := dbo.f_rename_block(parid_bo, parname_bo);
    if parreturn_cod = 0 then
        insert into dbo.tattrib_if_queue (id_bo, short_name_bo, kod_bo, number_operation, description, id_role,
                                          max_value_queue, min_value_queue)
        values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, parid_role,
                parmax_value_queue, parmin_value_queue)
        on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
            number_operation = excluded.number_operation, description = excluded.description, id_role = excluded.id_role,
            max_value_queue = excluded.max_value_queue, min_value_queue = excluded.min_value_queue;
    end if;
end $$;

-- ReadBD.TAKE_ATTRIB_IF_QUEUE
create function dbo.valtavansp_take_attrib_if_queue(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               id_role bigint, max_value_queue integer, min_value_queue integer)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, a.id_role, a.max_value_queue,
           a.min_value_queue
    from dbo.tattrib_if_queue a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- WriteBD.UPDATE_TATTRIB_ZERO_BLOCK
create function dbo.valtavansp_update_tattrib_zero_block(parid_bo bigint, parname_bo varchar, parkod_bo varchar,
    out parreturn_cod integer)
language plpgsql as $$
begin
    parreturn_cod := dbo.f_rename_block(parid_bo, parname_bo);
    if parreturn_cod = 0 then
        insert into dbo.tattrib_zero_block (id_bo, kod_bo) values (parid_bo, parkod_bo)
        on conflict (id_bo) do update set kod_bo = excluded.kod_bo;
    end if;
end $$;

-- ReadBD.TAKE_ATTRIB_ZERO_BLOCK: NAME_BO, KOD_BO
create function dbo.valtavansp_take_attrib_zero_block(parid_bo bigint) returns table (name_bo varchar, kod_bo varchar)
language sql as $$
    select b.name_bo, a.kod_bo from dbo.tattrib_zero_block a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ===== the kinds with the common attributes only (the writers of WriteBD.OperationAndEventAttributes and WriteBD.EventAndDecisionAttributes, the readers of ReadBD.BlockAttributes) =====

create function dbo.valtavansp_update_tattrib_sync(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_common_attrib('tattrib_sync', parid_bo, parname_bo, parshort_name_bo, parkod_bo,
                                     parnumber_operation, pardescription)
$$;

create function dbo.valtavansp_update_tattrib_event_input(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_common_attrib('tattrib_event_input', parid_bo, parname_bo, parshort_name_bo, parkod_bo,
                                     parnumber_operation, pardescription)
$$;

create function dbo.valtavansp_update_tattrib_event_time(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_common_attrib('tattrib_event_time', parid_bo, parname_bo, parshort_name_bo, parkod_bo,
                                     parnumber_operation, pardescription)
$$;

create function dbo.valtavansp_update_tattrib_subprocess(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_common_attrib('tattrib_subprocess', parid_bo, parname_bo, parshort_name_bo, parkod_bo,
                                     parnumber_operation, pardescription)
$$;

create function dbo.valtavansp_update_tattrib_event_input_subprocess(parid_bo bigint, parname_bo varchar,
    parshort_name_bo varchar, parkod_bo varchar, parnumber_operation integer, pardescription varchar,
    out parreturn_cod integer)
language sql as $$
    select dbo.f_write_common_attrib('tattrib_event_input_subprocess', parid_bo, parname_bo, parshort_name_bo, parkod_bo,
                                     parnumber_operation, pardescription)
$$;

create function dbo.valtavansp_update_tattrib_event_out_subprocess(parid_bo bigint, parname_bo varchar,
    parshort_name_bo varchar, parkod_bo varchar, parnumber_operation integer, pardescription varchar,
    out parreturn_cod integer)
language sql as $$
    select dbo.f_write_common_attrib('tattrib_event_out_subprocess', parid_bo, parname_bo, parshort_name_bo, parkod_bo,
                                     parnumber_operation, pardescription)
$$;

create function dbo.valtavansp_take_attrib_sync(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language sql as $$ select * from dbo.f_take_common_attrib('tattrib_sync', parid_bo) $$;

create function dbo.valtavansp_take_attrib_event_input(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language sql as $$ select * from dbo.f_take_common_attrib('tattrib_event_input', parid_bo) $$;

create function dbo.valtavansp_take_attrib_event_time(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language sql as $$ select * from dbo.f_take_common_attrib('tattrib_event_time', parid_bo) $$;

create function dbo.valtavansp_take_attrib_subprocess(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language sql as $$ select * from dbo.f_take_common_attrib('tattrib_subprocess', parid_bo) $$;

create function dbo.valtavansp_take_attrib_event_input_subprocess(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language sql as $$ select * from dbo.f_take_common_attrib('tattrib_event_input_subprocess', parid_bo) $$;

-- the output event of a sub-process: what UPDATE_TATTRIB_EVENT_OUT_SUBPROCESS writes
create function dbo.valtavansp_take_attrib_event_output_subprocess(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar)
language sql as $$ select * from dbo.f_take_common_attrib('tattrib_event_out_subprocess', parid_bo) $$;

-- ===== intermediate event (tattrib_event_middle) =====

-- WriteBD.UPDATE_TATTRIB_EVENT_MIDDLE
create function dbo.valtavansp_update_tattrib_event_middle(parid_bo bigint, parname_bo varchar,
    parshort_name_bo varchar, parkod_bo varchar, pardelay_max time, pardelay_min time, out parreturn_cod integer)
language plpgsql as $$
begin
    parreturn_cod := dbo.f_rename_block(parid_bo, parname_bo);
    if parreturn_cod = 0 then
        insert into dbo.tattrib_event_middle (id_bo, short_name_bo, kod_bo, delay_max, delay_min)
        values (parid_bo, parshort_name_bo, parkod_bo, pardelay_max, pardelay_min)
        on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
            delay_max = excluded.delay_max, delay_min = excluded.delay_min;
    end if;
end $$;

-- ReadBD.TAKE_ATTRIB_EVENT_MIDDLE
create function dbo.valtavansp_take_attrib_event_middle(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, delay_max time, delay_min time)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.delay_max::time, a.delay_min::time
    from dbo.tattrib_event_middle a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ===== output event (tattrib_event_output) =====

-- the output event's attributes written, its delays as intervals: 0 written, 1 no such block
create function dbo.f_write_attrib_event_output(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, pardelay_max interval,
    pardelay_min interval) returns integer
language plpgsql as $$
begin
    if dbo.f_rename_block(parid_bo, parname_bo) <> 0 then
        return 1;
    end if;
    insert into dbo.tattrib_event_output (id_bo, short_name_bo, kod_bo, number_operation, description,
                                          delay_max, delay_min)
    values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, pardelay_max, pardelay_min)
    on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
        number_operation = excluded.number_operation, description = excluded.description,
        delay_max = excluded.delay_max, delay_min = excluded.delay_min;
    return 0;
end $$;

-- WriteBD.UPDATE_TATTRIB_EVENT_OUTPUT
create function dbo.valtavansp_update_tattrib_event_output(parid_bo bigint, parname_bo varchar,
    parshort_name_bo varchar, parkod_bo varchar, pardelay_max time, pardelay_min time, parnumber_operation integer,
    pardescription varchar, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_event_output(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation,
                                           pardescription, pardelay_max, pardelay_min)
$$;

-- Cl_OBMEN_DAY.UPDATE_TATTRIB_EVENT_OUTPUT_DAY
create function dbo.day_update_tattrib_event_output(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, pardelay_min_day bigint, pardelay_max_day bigint, parnumber_operation integer,
    pardescription varchar, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_event_output(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation,
                                           pardescription, dbo.f_interval_of(pardelay_max_day),
                                           dbo.f_interval_of(pardelay_min_day))
$$;

-- ReadBD.TAKE_ATTRIB_EVENT_OUTPUT: DELAY_MAX before DELAY_MIN
create function dbo.valtavansp_take_attrib_event_output(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, delay_max time, delay_min time,
               number_operation integer, description varchar)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.delay_max::time, a.delay_min::time, a.number_operation, a.description
    from dbo.tattrib_event_output a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- Cl_OBMEN_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DAY (and Cl_GENERATE_GRAF): DELAY_MIN before DELAY_MAX, in ticks
create function dbo.day_take_attrib_event_output(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, delay_min_day bigint, delay_max_day bigint,
               number_operation integer, description varchar)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, dbo.f_ticks_of(a.delay_min), dbo.f_ticks_of(a.delay_max),
           a.number_operation, a.description
    from dbo.tattrib_event_output a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ===== timed output event (tattrib_event_out_time) =====

-- the timed output event's attributes written, its delays as intervals: 0 written, 1 no such block
create function dbo.f_write_attrib_event_out_time(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, partype_delay integer, parterm timestamp,
    pardelay_max interval, pardelay_min interval) returns integer
language plpgsql as $$
begin
    if dbo.f_rename_block(parid_bo, parname_bo) <> 0 then
        return 1;
    end if;
    insert into dbo.tattrib_event_out_time (id_bo, short_name_bo, kod_bo, number_operation, description, type_delay,
                                            term, delay_max, delay_min)
    values (parid_bo, parshort_name_bo, parkod_bo, parnumber_operation, pardescription, partype_delay, parterm,
            pardelay_max, pardelay_min)
    on conflict (id_bo) do update set short_name_bo = excluded.short_name_bo, kod_bo = excluded.kod_bo,
        number_operation = excluded.number_operation, description = excluded.description,
        type_delay = excluded.type_delay, term = excluded.term, delay_max = excluded.delay_max,
        delay_min = excluded.delay_min;
    return 0;
end $$;

-- WriteBD.UPDATE_TATTRIB_EVENT_OUT_TIME
create function dbo.valtavansp_update_tattrib_event_out_time(parid_bo bigint, parname_bo varchar,
    parshort_name_bo varchar, parkod_bo varchar, parnumber_operation integer, pardescription varchar,
    partype_delay integer, parterm timestamp, pardelay_max time, pardelay_min time, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_event_out_time(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation,
                                             pardescription, partype_delay, parterm, pardelay_max, pardelay_min)
$$;

-- Cl_OBMEN_DAY.UPDATE_TATTRIB_EVENT_OUT_TIME_DAY
create function dbo.day_update_tattrib_event_out_time(parid_bo bigint, parname_bo varchar, parshort_name_bo varchar,
    parkod_bo varchar, parnumber_operation integer, pardescription varchar, partype_delay integer, parterm timestamp,
    pardelay_min_day bigint, pardelay_max_day bigint, out parreturn_cod integer)
language sql as $$
    select dbo.f_write_attrib_event_out_time(parid_bo, parname_bo, parshort_name_bo, parkod_bo, parnumber_operation,
                                             pardescription, partype_delay, parterm, dbo.f_interval_of(pardelay_max_day),
                                             dbo.f_interval_of(pardelay_min_day))
$$;

-- ReadBD.TAKE_ATTR_EVENT_OUT_TIME: DELAY_MAX before DELAY_MIN
create function dbo.valtavansp_take_attr_event_out_time(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               type_delay integer, term timestamp, delay_max time, delay_min time)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, a.type_delay, a.term,
           a.delay_max::time, a.delay_min::time
    from dbo.tattrib_event_out_time a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY: TYPE_DELAY, TERM, DELAY_MAX, DELAY_MIN
create function dbo.valtavansp_take_attr_event_out_time_delay(parid_bo bigint)
returns table (type_delay integer, term timestamp, delay_max time, delay_min time)
language sql as $$
    select a.type_delay, a.term, a.delay_max::time, a.delay_min::time
    from dbo.tattrib_event_out_time a where a.id_bo = parid_bo
$$;

-- Cl_OBMEN_DAY.TAKE_ATTR_EVENT_OUT_TIME_DAY: DELAY_MIN before DELAY_MAX, in ticks
create function dbo.day_take_attr_event_out_time(parid_bo bigint)
returns table (name_bo varchar, short_name_bo varchar, kod_bo varchar, number_operation integer, description varchar,
               type_delay integer, term timestamp, delay_min_day bigint, delay_max_day bigint)
language sql as $$
    select b.name_bo, a.short_name_bo, a.kod_bo, a.number_operation, a.description, a.type_delay, a.term,
           dbo.f_ticks_of(a.delay_min), dbo.f_ticks_of(a.delay_max)
    from dbo.tattrib_event_out_time a join dbo.t_bo b on b.id_bo = a.id_bo where a.id_bo = parid_bo
$$;

-- ===== renaming processes and blocks, dropping a block's attributes (NORRADEX BD-WRITE, DataAccess WriteBD) =====

-- RewriteAttrProc: the process's names, priority, description and type. RETURN_COD 0 written, 1 no such process.
create function dbo.valtavansp_rewrite_attr_proc(parid_bp bigint, parname_bp varchar, parfull_name_bp varchar,
    parpriority integer, pardescription varchar, partype_bp integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_bp set name_bp = parname_bp, full_name_bp = parfull_name_bp, priority = coalesce(parpriority, 0),
                        description = pardescription, type_bp = coalesce(partype_bp, 0)
    where id_bp = parid_bp;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- RewriteAttrOperation: the block's new name. RETURN_COD 0 renamed, 1 no such block.
create function dbo.valtavansp_rewrite_attr_operation(parid_bo bigint, parname_bo varchar, out parreturn_cod integer)
language sql as $$ select dbo.f_rename_block(parid_bo, parname_bo) $$;

-- RewriteAttrOperationSubprocess: the same for a block of a sub-process's diagram (its blocks are t_bo rows too)
create function dbo.valtavansp_rewrite_attr_operation_subprocess(parid_bo bigint, parname_bo varchar,
    out parreturn_cod integer)
language sql as $$ select dbo.f_rename_block(parid_bo, parname_bo) $$;

-- DELETE_ATTR_OPERATION (and DELETE_OPERATION_WHITH_ATTR): every attribute of the block, of whatever kind; the block
-- itself stays
create function dbo.valtavansp_delete_attr_operation(parid_bo bigint) returns void
language sql as $$
    delete from dbo.tattrib_bo where id_bo = parid_bo;
    delete from dbo.tattrib_bunker where id_bo = parid_bo;
    delete from dbo.tattrib_if where id_bo = parid_bo;
    delete from dbo.tattrib_loop where id_bo = parid_bo;
    delete from dbo.tattrib_if_queue where id_bo = parid_bo;
    delete from dbo.tattrib_zero_block where id_bo = parid_bo;
    delete from dbo.tattrib_sync where id_bo = parid_bo;
    delete from dbo.tattrib_event_input where id_bo = parid_bo;
    delete from dbo.tattrib_event_time where id_bo = parid_bo;
    delete from dbo.tattrib_subprocess where id_bo = parid_bo;
    delete from dbo.tattrib_event_input_subprocess where id_bo = parid_bo;
    delete from dbo.tattrib_event_out_subprocess where id_bo = parid_bo;
    delete from dbo.tattrib_event_middle where id_bo = parid_bo;
    delete from dbo.tattrib_event_output where id_bo = parid_bo;
    delete from dbo.tattrib_event_out_time where id_bo = parid_bo;
$$;

-- ===== the product's version =====

-- Cl_OBMEN_DAY.GetNameVERSION: the name of the latest version written in t_version
create function dbo.day_get_name_version(out parname_version varchar)
language plpgsql as $$
begin
    select v.name_version into parname_version from dbo.t_version v order by v.date_version desc, v.id_version desc limit 1;
    if not found then
        raise exception 'Версия АСБМ не записана (t_version пуста)';
    end if;
end $$;
