-- Objects of operations (Cl_OBJECT_OPERATION): the object's structure tree and the resources of operations.

-- INSERT_OBJECT: a root object with its structure; refuses an id that is taken.
create function dbo.valtavansp_insert_object_operation(
    parid_object bigint, partype_object integer, parname_object varchar, parstructure text,
    out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_object_operation where id_object = parid_object) then
        raise exception 'Объект с кодом % уже есть', parid_object;
    end if;
    insert into dbo.t_object_operation (id_object, type_object, name_object, structure)
    values (parid_object, partype_object, parname_object, xmlparse(document parstructure));
    parreturn_cod := 0;
end $$;

-- ReadRollObject: objects of a type, by name.
create function dbo.valtavansp_read_roll_object(partype integer)
returns table (name_object varchar, id_object bigint)
language sql as $$
    select o.name_object, o.id_object from dbo.t_object_operation o
    where o.type_object = partype order by o.name_object, o.id_object
$$;

-- READ_STRUCTURE_OBJECT: the structure tree (xml column).
create function dbo.valtavansp_get_structure_object(parid_object bigint)
returns table (structure xml)
language sql as $$
    select o.structure from dbo.t_object_operation o where o.id_object = parid_object
$$;

-- UPDATE_STRUCTURE_OBJECT: the changed tree written back.
create function dbo.valtavansp_update_structure_object_operation(parid_object bigint, parstructure text)
returns void
language plpgsql as $$
begin
    update dbo.t_object_operation set structure = xmlparse(document parstructure) where id_object = parid_object;
    if not found then
        raise exception 'Объекта с кодом % нет', parid_object;
    end if;
end $$;

-- INSERT_RESOURCE_OPERATION: a resource of an operation of a procedure.
create function dbo.valtavansp_insert_resource_operation(
    parid_procedure bigint, parid_operation bigint, parname_resource varchar, parunit_measure varchar,
    parmax_value double precision, parmin_value double precision, parmark_sum integer,
    out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_resource_operation (id_procedure, id_operation, name_resource, unit_measure,
                                          max_value, min_value, mark_sum)
    values (parid_procedure, parid_operation, parname_resource, parunit_measure, parmax_value, parmin_value, parmark_sum);
    parreturn_cod := 0;
end $$;

-- StringListRESOURCE_OPERATION: the resources of an operation.
create function dbo.valtavansp_get_list_resource_operation(parid_bo bigint)
returns table (name_resource varchar, unit_measure varchar, max_value double precision,
               min_value double precision, id_aux bigint, mark_sum integer)
language sql as $$
    select r.name_resource, r.unit_measure, r.max_value, r.min_value, r.id_aux, r.mark_sum
    from dbo.t_resource_operation r where r.id_operation = parid_bo order by r.id_aux
$$;

-- StringListRESOURCE_OPERATION_FOR_CHAIN: the resources over a chain of processes, one row a name.
create function dbo.valtavansp_get_list_resource_operation_for_chain(procrun dbo.procruntype[])
returns table (name_resource varchar, unit_measure varchar)
language sql as $$
    select r.name_resource, min(r.unit_measure)::varchar from dbo.t_resource_operation r
    where r.id_procedure in (select p.id_proc from unnest(procrun) p)
    group by r.name_resource order by r.name_resource
$$;
