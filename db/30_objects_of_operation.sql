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

-- ===== Objects: the name of the main object, rows of the tree's nodes =====

-- UPDATE_NAME_OBJECT: the main object renamed (its tree's root is renamed by the caller).
-- RETURN_COD 0 renamed, 1 no such object.
create function dbo.valtavansp_update_name_object_operation(parid_object bigint, parname varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_object_operation set name_object = parname where id_object = parid_object;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- DELETE_OBJECT_with_SUB_ID: what belongs to one node of an object's tree (its parameters, working parameters,
-- bindings to operations); called for every node of a subtree that is cut off.
create function dbo.valtavansp_delete_object_with_sub_id(parid_object bigint)
returns void
language sql as $$
    delete from dbo.t_param_object_operation where id_object = parid_object;
    delete from dbo.t_work_param_operation where id_object = parid_object;
    delete from dbo.t_object_for_operation where id_object = parid_object;
$$;

-- DELETE_OBJECT_FOR_ID: an object with all that belongs to any node of its tree.
create function dbo.valtavansp_delete_object_for_id(parid_object bigint)
returns void
language sql as $$
    delete from dbo.t_param_object_operation where id_main_object = parid_object;
    delete from dbo.t_work_param_operation where id_main_object = parid_object;
    delete from dbo.t_object_for_operation where id_main_object = parid_object;
    delete from dbo.t_object_operation where id_object = parid_object;
$$;

-- ===== Design parameters of an object (a node of the object's tree) =====

-- INSERT_PARAM_OBJECT_OPERATION: RETURN_COD 0 written, 1 the object's tree holds no node id_object.
create function dbo.valtavansp_insert_param_object_operation(
    parid_main_object bigint, parid_object bigint, parname_param varchar, parunit_measure varchar,
    parmax_value double precision, parmin_value double precision, parmark_sum integer, out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_object_operation o where o.id_object = parid_main_object
                   and xpath_exists(format('//vroot[@id="%s"]', parid_object), o.structure)) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_param_object_operation (id_main_object, id_object, name_param, unit_measure, max_value, min_value, mark_sum)
    values (parid_main_object, parid_object, parname_param, parunit_measure, parmax_value, parmin_value, coalesce(parmark_sum, 0));
    parreturn_cod := 0;
end $$;

-- StringListParamObject: the parameters of a node, in the order written.
create function dbo.valtavansp_get_list_object_param_operation(parid_main_object bigint, parid_object bigint)
returns table (name_param varchar, unit_measure varchar, max_value double precision, min_value double precision,
               id_aux bigint, mark_sum integer)
language sql as $$
    select p.name_param, p.unit_measure, p.max_value, p.min_value, p.id_aux, p.mark_sum
    from dbo.t_param_object_operation p
    where p.id_main_object = parid_main_object and p.id_object = parid_object order by p.id_aux
$$;

-- UPDATE_PARAM_OBJECT_OPERATION: RETURN_COD 0 changed, 1 no such parameter.
create function dbo.valtavansp_update_param_object_operation(
    parid_aux bigint, parname_param varchar, parunit_measure varchar,
    parmax_value double precision, parmin_value double precision, parmark_sum integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_param_object_operation
    set name_param = parname_param, unit_measure = parunit_measure, max_value = parmax_value,
        min_value = parmin_value, mark_sum = coalesce(parmark_sum, 0)
    where id_aux = parid_aux;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- StringListParamObjectAfterUpdate: one parameter, as the list gives it.
create function dbo.valtavansp_get_list_object_param_operation_after_update(parid_aux bigint)
returns table (name_param varchar, unit_measure varchar, max_value double precision, min_value double precision,
               id_aux bigint, mark_sum integer)
language sql as $$
    select p.name_param, p.unit_measure, p.max_value, p.min_value, p.id_aux, p.mark_sum
    from dbo.t_param_object_operation p where p.id_aux = parid_aux
$$;

create function dbo.valtavansp_delete_param_object_operation(parid_aux bigint)
returns void
language sql as $$ delete from dbo.t_param_object_operation where id_aux = parid_aux $$;

-- ===== Resources of operations =====

-- UPDATE_RESOURCE_OPERATION: RETURN_COD 0 changed, 1 no such resource.
create function dbo.valtavansp_update_resource_operation(
    parid_aux bigint, parname_resource varchar, parunit_measure varchar,
    parmax_value double precision, parmin_value double precision, parmark_sum integer, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_resource_operation
    set name_resource = parname_resource, unit_measure = parunit_measure, max_value = parmax_value,
        min_value = parmin_value, mark_sum = coalesce(parmark_sum, 0)
    where id_aux = parid_aux;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

create function dbo.valtavansp_delete_resource_operation(parid_aux bigint)
returns void
language sql as $$ delete from dbo.t_resource_operation where id_aux = parid_aux $$;

-- READ_LIST_RESOURCE_FOR_OPERATION: the resources of an operation, for a run.
create function dbo.valtavansp_read_list_resource_for_operation(parid_operation bigint)
returns table (id_operation bigint, name_resource varchar, unit_measure varchar, max_value double precision,
               min_value double precision, mark_sum integer)
language sql as $$
    select r.id_operation, r.name_resource, r.unit_measure, r.max_value, r.min_value, r.mark_sum
    from dbo.t_resource_operation r where r.id_operation = parid_operation order by r.id_aux
$$;

-- ===== Objects bound to an operation: the main object (kind_link 0), input (1) and output (2) objects =====

-- WRITE_OBJECT_FOR_OPERATION: the main object of a block (an operation or an event, kod_type_event), replacing the one
-- it had. RETURN_COD 0 written, 1 no such block, 2 the object's tree holds no node id_object.
create function dbo.valtavansp_write_object_for_operation(
    parid_operation bigint, parkod_type_event integer, parid_main_object bigint, parid_object bigint,
    parname_object varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bo where id_bo = parid_operation) then
        parreturn_cod := 1;
    elsif not exists (select 1 from dbo.t_object_operation o where o.id_object = parid_main_object
                      and xpath_exists(format('//vroot[@id="%s"]', parid_object), o.structure)) then
        parreturn_cod := 2;
    else
        delete from dbo.t_object_for_operation where id_operation = parid_operation and kind_link = 0;
        insert into dbo.t_object_for_operation (id_operation, kind_link, kod_type_event, id_main_object, id_object, name_object)
        values (parid_operation, 0, parkod_type_event, parid_main_object, parid_object, parname_object);
        parreturn_cod := 0;
    end if;
end $$;

-- an input (1) or output (2) object added to an operation (a block of kind 1).
-- RETURN_COD 0 written, 1 no such operation, 2 the object's tree holds no node id_object.
create function dbo.g_write_object_link(
    parid_operation bigint, parkind integer, parid_main_object bigint, parid_object bigint, parname_object varchar)
returns integer
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bo where id_bo = parid_operation and kod_type_bo = 1) then
        return 1;
    elsif not exists (select 1 from dbo.t_object_operation o where o.id_object = parid_main_object
                      and xpath_exists(format('//vroot[@id="%s"]', parid_object), o.structure)) then
        return 2;
    end if;
    insert into dbo.t_object_for_operation (id_operation, kind_link, id_main_object, id_object, name_object)
    values (parid_operation, parkind, parid_main_object, parid_object, parname_object);
    return 0;
end $$;

create function dbo.valtavansp_write_input_object_for_operation(
    parid_operation bigint, parid_main_object bigint, parid_object bigint, parname_object varchar,
    out parreturn_cod integer)
language sql as $$
    select dbo.g_write_object_link(parid_operation, 1, parid_main_object, parid_object, parname_object)
$$;

create function dbo.valtavansp_write_output_object_for_operation(
    parid_operation bigint, parid_main_object bigint, parid_object bigint, parname_object varchar,
    out parreturn_cod integer)
language sql as $$
    select dbo.g_write_object_link(parid_operation, 2, parid_main_object, parid_object, parname_object)
$$;

create function dbo.valtavansp_delete_input_object_for_operation(parid_operation bigint)
returns void
language sql as $$ delete from dbo.t_object_for_operation where id_operation = parid_operation and kind_link = 1 $$;

create function dbo.valtavansp_delete_output_object_for_operation(parid_operation bigint)
returns void
language sql as $$ delete from dbo.t_object_for_operation where id_operation = parid_operation and kind_link = 2 $$;

-- TAKE_OBJECT_FOR_OPERATION(_DOP): the main object of a block: name, main object, node.
create function dbo.valtavansp_take_object_for_operation(parid_operation bigint)
returns table (name_object varchar, id_main_object bigint, id_object bigint)
language sql as $$
    select l.name_object, l.id_main_object, l.id_object from dbo.t_object_for_operation l
    where l.id_operation = parid_operation and l.kind_link = 0
$$;

-- TAKE_INPUT/OUTPUT_OBJECT_FOR_OPERATION: the name of the first input (output) object.
create function dbo.valtavansp_take_input_object_for_operation(parid_operation bigint)
returns table (name_object varchar)
language sql as $$
    select l.name_object from dbo.t_object_for_operation l
    where l.id_operation = parid_operation and l.kind_link = 1 order by l.id_aux limit 1
$$;

create function dbo.valtavansp_take_output_object_for_operation(parid_operation bigint)
returns table (name_object varchar)
language sql as $$
    select l.name_object from dbo.t_object_for_operation l
    where l.id_operation = parid_operation and l.kind_link = 2 order by l.id_aux limit 1
$$;

-- TAKE_ARRAY_INPUT/OUTPUT_OBJECT_FOR_OPERATION: all input (output) objects: name, node, row id.
create function dbo.valtavansp_take_array_input_object_for_operation(parid_operation bigint)
returns table (name_object varchar, id_object bigint, id_aux bigint)
language sql as $$
    select l.name_object, l.id_object, l.id_aux from dbo.t_object_for_operation l
    where l.id_operation = parid_operation and l.kind_link = 1 order by l.id_aux
$$;

create function dbo.valtavansp_take_array_output_object_for_operation(parid_operation bigint)
returns table (name_object varchar, id_object bigint, id_aux bigint)
language sql as $$
    select l.name_object, l.id_object, l.id_aux from dbo.t_object_for_operation l
    where l.id_operation = parid_operation and l.kind_link = 2 order by l.id_aux
$$;

-- ===== Working parameters of an object for an operation (set up before a run) =====

create function dbo.valtavansp_delete_work_param_for_operation(parid_operation bigint)
returns void
language sql as $$ delete from dbo.t_work_param_operation where id_operation = parid_operation $$;

-- WRITE_ROW_WORK_PARAM_FOR_OPERATION: RETURN_COD 0 written, 1 no such operation (a block of kind 1).
create function dbo.valtavansp_write_object_work_param_for_operation(
    parid_operation bigint, parid_main_object bigint, parid_object bigint, parname_param varchar,
    parunit_measure varchar, parmax_value bigint, parmin_value bigint, parmark integer, out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bo where id_bo = parid_operation and kod_type_bo = 1) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_work_param_operation (id_operation, id_main_object, id_object, name_param, unit_measure,
                                            max_value, min_value, mark_sum)
    values (parid_operation, parid_main_object, parid_object, parname_param, parunit_measure, parmax_value,
            parmin_value, coalesce(parmark, 0));
    parreturn_cod := 0;
end $$;

-- StringListParamObjectWork: the working parameters of an object of an operation.
create function dbo.valtavansp_get_list_object_param_operation_work(
    parid_operation bigint, parid_main_object bigint, parid_object bigint)
returns table (mark_sum integer, name_param varchar, unit_measure varchar, max_value bigint, min_value bigint, id_aux bigint)
language sql as $$
    select w.mark_sum, w.name_param, w.unit_measure, w.max_value, w.min_value, w.id_aux
    from dbo.t_work_param_operation w
    where w.id_operation = parid_operation and w.id_main_object = parid_main_object and w.id_object = parid_object
    order by w.id_aux
$$;

-- ===== A modelling run (keyed by its date_time "yyyyMMdd_HHmmss"): sampled parameters and resources =====

-- READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN: the working parameters of an operation that a run samples.
create function dbo.valtavansp_read_list_param_object_for_operation_for_run(parid_operation bigint)
returns table (id_operation bigint, id_main_object bigint, id_object bigint, name_param varchar, unit_measure varchar,
               max_value double precision, min_value double precision, mark_sum integer)
language sql as $$
    select w.id_operation, w.id_main_object, w.id_object, w.name_param, w.unit_measure,
           w.max_value::double precision, w.min_value::double precision, w.mark_sum
    from dbo.t_work_param_operation w where w.id_operation = parid_operation order by w.id_aux
$$;

create function dbo.valtavansp_insert_modeling_work_param_for_operation(
    pardate_time varchar, parid_proc bigint, parid_operation bigint, parid_main_object bigint, parid_object bigint,
    parname_param varchar, parunit_measure varchar, parvalue_param double precision, parmark_sum integer,
    partoken bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_modeling_work_param (date_time, id_proc, id_operation, id_main_object, id_object, name_param,
                                           unit_measure, value_param, mark_sum, token)
    values (pardate_time, parid_proc, parid_operation, parid_main_object, parid_object, parname_param,
            parunit_measure, parvalue_param, coalesce(parmark_sum, 0), partoken);
    parreturn_cod := 0;
end $$;

create function dbo.valtavansp_insert_modeling_work_resource_for_operation(
    pardate_time varchar, parid_proc bigint, parid_operation bigint, parname_resource varchar,
    parunit_measure varchar, parvalue_param double precision, parmark_sum integer, partoken bigint,
    out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_modeling_work_resource (date_time, id_proc, id_operation, name_resource, unit_measure,
                                              value_param, mark_sum, token)
    values (pardate_time, parid_proc, parid_operation, parname_resource, parunit_measure, parvalue_param,
            coalesce(parmark_sum, 0), partoken);
    parreturn_cod := 0;
end $$;

-- StringListSumParamObjectForRun: the parameters marked for summing that a run sampled, one row a name and unit.
create function dbo.valtavansp_get_list_object_sum_param_for_run(pardate_time varchar)
returns table (name_param varchar, unit_measure varchar)
language sql as $$
    select distinct m.name_param, m.unit_measure from dbo.t_modeling_work_param m
    where m.date_time = pardate_time and m.mark_sum = 1 order by 1, 2
$$;

-- ===== Documents of operations (Cl_DOC_OPERATION): the document's tree and its binding to an operation =====

-- INSERT_DOC: a main document with its tree; refuses an id that is taken.
create function dbo.valtavansp_insert_doc_operation(
    parid_doc bigint, parname_doc varchar, parstructure text, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_document_operation where id_doc = parid_doc) then
        raise exception 'Документ с кодом % уже есть', parid_doc;
    end if;
    insert into dbo.t_document_operation (id_doc, name_doc, structure)
    values (parid_doc, parname_doc, xmlparse(document parstructure));
    parreturn_cod := 0;
end $$;

-- ReadRollDoc: the main documents, by name.
create function dbo.valtavansp_read_roll_doc()
returns table (name_doc varchar, id_doc bigint)
language sql as $$
    select d.name_doc, d.id_doc from dbo.t_document_operation d order by d.name_doc, d.id_doc
$$;

create function dbo.valtavansp_get_structure_doc(parid_doc bigint)
returns table (structure xml)
language sql as $$
    select d.structure from dbo.t_document_operation d where d.id_doc = parid_doc
$$;

create function dbo.valtavansp_update_structure_doc_operation(parid_doc bigint, parstructure text)
returns void
language plpgsql as $$
begin
    update dbo.t_document_operation set structure = xmlparse(document parstructure) where id_doc = parid_doc;
    if not found then
        raise exception 'Документа с кодом % нет', parid_doc;
    end if;
end $$;

-- UPDATE_NAME_DOC: RETURN_COD 0 renamed, 1 no such document.
create function dbo.valtavansp_update_name_doc_operation(parid_doc bigint, parname varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_document_operation set name_doc = parname where id_doc = parid_doc;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- DELETE_DOCUMENT_with_SUB_ID: the bindings of operations to one node of a document's tree.
create function dbo.valtavansp_delete_document_with_sub_id(parid_document bigint)
returns void
language sql as $$ delete from dbo.t_document_for_operation where id_doc = parid_document $$;

-- DELETE_DOCUMENT_FOR_ID: a main document with the bindings to any node of its tree.
create function dbo.valtavansp_delete_document_for_id(parid_document bigint)
returns void
language sql as $$
    delete from dbo.t_document_for_operation where id_main_doc = parid_document;
    delete from dbo.t_document_operation where id_doc = parid_document;
$$;

-- WRITE_DOC_FOR_OPERATION: the document (a node of a main document) of an operation, replacing the one it had.
-- RETURN_COD 0 written, 1 no such operation (a block of kind 1), 2 the document's tree holds no node id_doc.
create function dbo.valtavansp_write_document_for_operation(
    parid_operation bigint, parid_main_doc bigint, parid_doc bigint, parname_document varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bo where id_bo = parid_operation and kod_type_bo = 1) then
        parreturn_cod := 1;
    elsif not exists (select 1 from dbo.t_document_operation d where d.id_doc = parid_main_doc
                      and xpath_exists(format('//vroot[@id="%s"]', parid_doc), d.structure)) then
        parreturn_cod := 2;
    else
        insert into dbo.t_document_for_operation (id_operation, id_main_doc, id_doc, name_document)
        values (parid_operation, parid_main_doc, parid_doc, parname_document)
        on conflict (id_operation) do update
        set id_main_doc = excluded.id_main_doc, id_doc = excluded.id_doc, name_document = excluded.name_document;
        parreturn_cod := 0;
    end if;
end $$;

create function dbo.valtavansp_take_document_for_operation(parid_operation bigint)
returns table (name_document varchar)
language sql as $$
    select l.name_document from dbo.t_document_for_operation l where l.id_operation = parid_operation
$$;

-- ===== Tools of operations (Cl_TOOL_OPERATION): the tool's tree and its binding to an operation =====

-- INSERT_TOOL: a main tool with its tree; refuses an id that is taken.
create function dbo.valtavansp_insert_tool_operation(
    parid_tool bigint, parname_tool varchar, parstructure text, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_tool_operation where id_tool = parid_tool) then
        raise exception 'Инструмент с кодом % уже есть', parid_tool;
    end if;
    insert into dbo.t_tool_operation (id_tool, name_tool, structure)
    values (parid_tool, parname_tool, xmlparse(document parstructure));
    parreturn_cod := 0;
end $$;

create function dbo.valtavansp_read_roll_tool()
returns table (name_tool varchar, id_tool bigint)
language sql as $$
    select t.name_tool, t.id_tool from dbo.t_tool_operation t order by t.name_tool, t.id_tool
$$;

create function dbo.valtavansp_get_structure_tool(parid_tool bigint)
returns table (structure xml)
language sql as $$
    select t.structure from dbo.t_tool_operation t where t.id_tool = parid_tool
$$;

create function dbo.valtavansp_update_structure_tool_operation(parid_tool bigint, parstructure text)
returns void
language plpgsql as $$
begin
    update dbo.t_tool_operation set structure = xmlparse(document parstructure) where id_tool = parid_tool;
    if not found then
        raise exception 'Инструмента с кодом % нет', parid_tool;
    end if;
end $$;

-- UPDATE_NAME_TOOL: RETURN_COD 0 renamed, 1 no such tool.
create function dbo.valtavansp_update_name_tool_operation(parid_tool bigint, parname varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_tool_operation set name_tool = parname where id_tool = parid_tool;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- DELETE_TOOL_with_SUB_ID: the bindings of operations to one node of a tool's tree.
create function dbo.valtavansp_delete_tool_with_sub_id(parid_tool bigint)
returns void
language sql as $$ delete from dbo.t_tool_for_operation where id_tool = parid_tool $$;

-- DELETE_TOOL_FOR_ID: a main tool with the bindings to any node of its tree.
create function dbo.valtavansp_delete_tool_for_id(parid_tool bigint)
returns void
language sql as $$
    delete from dbo.t_tool_for_operation where id_main_tool = parid_tool;
    delete from dbo.t_tool_operation where id_tool = parid_tool;
$$;

-- WRITE_TOOL_FOR_OPERATION: the tool (a node of a main tool) of an operation, replacing the one it had.
-- RETURN_COD 0 written, 1 no such operation (a block of kind 1), 2 the tool's tree holds no node id_tool.
create function dbo.valtavansp_write_tool_for_operation(
    parid_operation bigint, parid_main_tool bigint, parid_tool bigint, parname_tool varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if not exists (select 1 from dbo.t_bo where id_bo = parid_operation and kod_type_bo = 1) then
        parreturn_cod := 1;
    elsif not exists (select 1 from dbo.t_tool_operation t where t.id_tool = parid_main_tool
                      and xpath_exists(format('//vroot[@id="%s"]', parid_tool), t.structure)) then
        parreturn_cod := 2;
    else
        insert into dbo.t_tool_for_operation (id_operation, id_main_tool, id_tool, name_tool)
        values (parid_operation, parid_main_tool, parid_tool, parname_tool)
        on conflict (id_operation) do update
        set id_main_tool = excluded.id_main_tool, id_tool = excluded.id_tool, name_tool = excluded.name_tool;
        parreturn_cod := 0;
    end if;
end $$;

create function dbo.valtavansp_take_tool_for_operation(parid_operation bigint)
returns table (name_tool varchar)
language sql as $$
    select l.name_tool from dbo.t_tool_for_operation l where l.id_operation = parid_operation
$$;

-- ===== Modifiers of intervals (A_MODIFIER_INTERVAL): a named time-of-day curve of multipliers =====

-- INSERT_MODIFIER_INTERVAL: RETURN_COD 0 created, 1 the marker is taken.
create function dbo.valtavansp_insert_modifier_interval(parmarker varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_modifier_interval where marker = parmarker) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_modifier_interval (marker) values (parmarker);
    parreturn_cod := 0;
end $$;

-- DELETE_MODIFIER_INTERVAL: the modifier with its points. RETURN_COD 0 deleted, 1 no such modifier.
create function dbo.valtavansp_delete_modifier_interval(parmarker varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_modifier_interval where marker = parmarker;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- CLONE_MODIFIER_INTERVAL: a copy of a modifier with its points under a new marker.
-- RETURN_COD 0 copied, 1 no such modifier, 2 the new marker is taken.
create function dbo.valtavansp_clone_modifier_interval(parmarker varchar, parnew_marker varchar, out parreturn_cod integer)
language plpgsql as $$
declare
    v_from bigint;
    v_to bigint;
begin
    select id_modifier into v_from from dbo.t_modifier_interval where marker = parmarker;
    if v_from is null then
        parreturn_cod := 1;
    elsif exists (select 1 from dbo.t_modifier_interval where marker = parnew_marker) then
        parreturn_cod := 2;
    else
        insert into dbo.t_modifier_interval (marker) values (parnew_marker) returning id_modifier into v_to;
        insert into dbo.t_point_modifier_interval (id_modifier, hour, minute, second, value_point)
        select v_to, p.hour, p.minute, p.second, p.value_point from dbo.t_point_modifier_interval p
        where p.id_modifier = v_from order by p.id_aux;
        parreturn_cod := 0;
    end if;
end $$;

create function dbo.valtavansp_get_list_modifier_interval()
returns table (marker varchar)
language sql as $$ select m.marker from dbo.t_modifier_interval m order by m.marker $$;

create function dbo.valtavansp_get_roll_modifier_interval()
returns table (id_modifier bigint, marker varchar)
language sql as $$ select m.id_modifier, m.marker from dbo.t_modifier_interval m order by m.marker $$;

-- a point of a modifier added (parid_aux null) or changed. RETURN_COD 0 written, 1 no such modifier (or point of it),
-- 2 the time is not a time of day (0:0:0 to 24:0:0), 3 the modifier has another point at that time.
create function dbo.g_write_point_modifier(
    parmarker varchar, parid_aux bigint, parhour integer, parminute integer, parsecond integer, parvalue double precision)
returns integer
language plpgsql as $$
declare
    v_modifier bigint;
begin
    select id_modifier into v_modifier from dbo.t_modifier_interval where marker = parmarker;
    if v_modifier is null or (parid_aux is not null and not exists (
            select 1 from dbo.t_point_modifier_interval where id_aux = parid_aux and id_modifier = v_modifier)) then
        return 1;
    elsif parhour is null or parminute is null or parsecond is null or parhour < 0 or parminute not between 0 and 59
          or parsecond not between 0 and 59 or parhour * 3600 + parminute * 60 + parsecond > 86400 then
        return 2;
    elsif exists (select 1 from dbo.t_point_modifier_interval p where p.id_modifier = v_modifier
                  and p.hour = parhour and p.minute = parminute and p.second = parsecond
                  and p.id_aux is distinct from parid_aux) then
        return 3;
    end if;
    if parid_aux is null then
        insert into dbo.t_point_modifier_interval (id_modifier, hour, minute, second, value_point)
        values (v_modifier, parhour, parminute, parsecond, parvalue);
    else
        update dbo.t_point_modifier_interval
        set hour = parhour, minute = parminute, second = parsecond, value_point = parvalue
        where id_aux = parid_aux;
    end if;
    return 0;
end $$;

create function dbo.valtavansp_insert_point_modifier_interval(
    parmarker varchar, parhour integer, parminute integer, parsecond integer, parvalue double precision,
    out parreturn_cod integer)
language sql as $$ select dbo.g_write_point_modifier(parmarker, null, parhour, parminute, parsecond, parvalue) $$;

create function dbo.valtavansp_update_point_modifier_interval(
    parmarker varchar, parid_aux bigint, parhour integer, parminute integer, parsecond integer,
    parvalue double precision, out parreturn_cod integer)
language sql as $$ select dbo.g_write_point_modifier(parmarker, parid_aux, parhour, parminute, parsecond, parvalue) $$;

-- the points of a modifier in the order of their time of day
create function dbo.valtavansp_get_list_point_modifier_interval(parmarker varchar)
returns table (id_aux bigint, hour integer, minute integer, second integer, value_point double precision)
language sql as $$
    select p.id_aux, p.hour, p.minute, p.second, p.value_point
    from dbo.t_point_modifier_interval p join dbo.t_modifier_interval m on m.id_modifier = p.id_modifier
    where m.marker = parmarker order by p.hour * 3600 + p.minute * 60 + p.second
$$;
