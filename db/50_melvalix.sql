-- MelvaLix: users and their logins, the object store (plans, parameter values, row tables, handbooks), the sound queue, links.

-- Cl_RELATE_LOG_USER.Insert_LOG_USER: the login, password, status and time limit of a user; a user's row is rewritten.
create function dbo.valtavansp_insert_log_user(
    parlog_user varchar, parpassword_user varchar, parid_user bigint, parid_user_status integer, pardate_limit timestamp)
returns void
language sql as $$
    insert into dbo.t_user (id_user, log_user, password_user, id_user_status, date_limit)
    values (parid_user, parlog_user, parpassword_user, parid_user_status, pardate_limit)
    on conflict (id_user) do update set log_user = excluded.log_user, password_user = excluded.password_user,
        id_user_status = excluded.id_user_status, date_limit = excluded.date_limit
$$;

-- Cl_RELATE_LOG_USER.Delete_LOG_USER: the login of a user removed; refuses a user that has none.
create function dbo.valtavansp_delete_log_user(parid_user bigint) returns void
language plpgsql as $$
begin
    delete from dbo.t_user where id_user = parid_user;
    if not found then
        raise exception 'Пользователя с кодом % нет', parid_user;
    end if;
end $$;

-- Get_IDuser_By_Login: the id of the user with this login, 0 when no user has it.
create function dbo.valtavansp_get_iduser_by_login(parlogin_user varchar, out parid_user bigint)
language sql as $$
    select coalesce(dbo.f_user_of_login(parlogin_user), 0)
$$;

-- ExchangeBD.Get_USER_STATUS: the name of a status of users; refuses a status that is not there.
create function dbo.valtavansp_get_userstatus(parid_user_status integer, out paruser_status varchar)
language plpgsql as $$
begin
    select s.name_status into paruser_status from dbo.t_user_status s where s.id_user_status = parid_user_status;
    if not found then
        raise exception 'Статуса пользователя % нет', parid_user_status;
    end if;
end $$;

-- ExchangeBD.AuthAdmin: how many administrators have this login and password and may still log in
-- (no time limit, or one not yet passed).
create function dbo.valtavansploginadmin(parlogin varchar, parpswd varchar, out parcountuser integer)
language sql as $$
    select count(*)::integer from dbo.t_user u join dbo.t_user_status s on s.id_user_status = u.id_user_status
    where u.log_user = parlogin and u.password_user = parpswd and s.is_admin
      and (u.date_limit is null or u.date_limit >= localtimestamp)
$$;

-- ===== The plans of the object store: dbo.t_plan, kinds 'CLASS', 'OBJECT', 'SYSTEM_OBJ' =====

-- ADD_PLAN_*: the first plan of a kind under its code; refuses a code that has a plan.
create function dbo.f_mlx_add_plan(parkind varchar, parkod integer, parplan text) returns void
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_plan where kind_plan = parkind and kod_plan = parkod) then
        raise exception 'План % с кодом % уже есть', parkind, parkod;
    end if;
    insert into dbo.t_plan (kind_plan, kod_plan, plan) values (parkind, parkod, xmlparse(document parplan));
end $$;

-- Update_PLAN_*: the plan of a kind rewritten; refuses a code that has no plan.
create function dbo.f_mlx_update_plan(parkind varchar, parkod integer, parplan text) returns void
language plpgsql as $$
begin
    update dbo.t_plan set plan = xmlparse(document parplan), date_change = localtimestamp
    where kind_plan = parkind and kod_plan = parkod;
    if not found then
        raise exception 'Плана % с кодом % нет', parkind, parkod;
    end if;
end $$;

create function dbo.valtavansp_add_plan_class(parkod_plan_class integer, parplan_class text) returns void
language sql as $$ select dbo.f_mlx_add_plan('CLASS', parkod_plan_class, parplan_class) $$;
create function dbo.valtavansp_update_plan_class(parkod_plan_class integer, parplan_class text) returns void
language sql as $$ select dbo.f_mlx_update_plan('CLASS', parkod_plan_class, parplan_class) $$;
create function dbo.valtavansp_add_plan_object(parkod_plan_object integer, parplan_object text) returns void
language sql as $$ select dbo.f_mlx_add_plan('OBJECT', parkod_plan_object, parplan_object) $$;
create function dbo.valtavansp_update_plan_object(parkod_plan_object integer, parplan_object text) returns void
language sql as $$ select dbo.f_mlx_update_plan('OBJECT', parkod_plan_object, parplan_object) $$;
create function dbo.valtavansp_add_plan_system_obj(parkod_plan_system_obj integer, parplan_system_obj text) returns void
language sql as $$ select dbo.f_mlx_add_plan('SYSTEM_OBJ', parkod_plan_system_obj, parplan_system_obj) $$;
create function dbo.valtavansp_update_plan_system_obj(parkod_plan_system_obj integer, parplan_system_obj text)
returns void
language sql as $$ select dbo.f_mlx_update_plan('SYSTEM_OBJ', parkod_plan_system_obj, parplan_system_obj) $$;

-- Get_PLAN_*: the whole plan of a kind (one row, or none)
create function dbo.valtavansp_get_plan_class(parkod_plan_class integer) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('CLASS', parkod_plan_class) $$;
create function dbo.valtavansp_get_plan_object(parkod_plan_object integer) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('OBJECT', parkod_plan_object) $$;
create function dbo.valtavansp_get_plan_system_obj(parkod_plan_system_obj integer) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('SYSTEM_OBJ', parkod_plan_system_obj) $$;

-- the element (named parelement, or any: '*') of the plan of a kind (code 1) whose id is parid; null when none
create function dbo.f_mlx_node(parkind varchar, parelement varchar, parid varchar) returns xml
language sql as $$
    select n from dbo.t_plan p, unnest(xpath('//' || parelement || '[@id]', p.plan)) n
    where p.kind_plan = parkind and p.kod_plan = 1 and (xpath('/*/@id', n))[1]::text = trim(parid)
    limit 1
$$;

-- the object (vobject) of the plan of a kind by its id; refuses an id that the plan does not hold
create function dbo.f_mlx_object(parkind varchar, parid_object varchar) returns xml
language plpgsql as $$
declare
    obj xml := dbo.f_mlx_node(parkind, 'vobject', parid_object);
begin
    if obj is null then
        raise exception 'Объекта с кодом % нет', parid_object;
    end if;
    return obj;
end $$;

-- the class (from the plan of classes) of an object of the plan of a kind; refuses a class that is not there
create function dbo.f_mlx_class_of(parkind varchar, parid_object varchar) returns xml
language plpgsql as $$
declare
    id_class text := (xpath('/*/@idCl', dbo.f_mlx_object(parkind, parid_object)))[1]::text;
    cls xml := dbo.f_mlx_node('CLASS', '*', id_class);
begin
    if cls is null then
        raise exception 'Класса % объекта % нет', id_class, parid_object;
    end if;
    return cls;
end $$;

-- Get_OBJECT_BY_ID / Get_SYSTEM_OBJECT_BY_ID: an information / system object with its parameters and sub-objects
create function dbo.valtavansp_get_object_by_id(parid_object varchar) returns table (object xml)
language sql as $$ select dbo.f_mlx_object('OBJECT', parid_object) $$;
create function dbo.valtavansp_get_system_object_by_id(parid_object varchar) returns table (object xml)
language sql as $$ select dbo.f_mlx_object('SYSTEM_OBJ', parid_object) $$;

-- Get_CLASS_OBJECT_BY_ID / Get_CLASS_SYSTEM_OBJECT_BY_ID: the class of an information / system object, its params
create function dbo.valtavansp_get_class_object_by_id(parid_object varchar) returns table (class xml)
language sql as $$ select dbo.f_mlx_class_of('OBJECT', parid_object) $$;
create function dbo.valtavansp_get_class_system_object_by_id(parid_object varchar) returns table (class xml)
language sql as $$ select dbo.f_mlx_class_of('SYSTEM_OBJ', parid_object) $$;

-- Get_ID_CLASS_OBJECT_BY_ID: the class id of an information object, or else of a system object
create function dbo.valtavansp_get_id_class_object_by_id(parid_object varchar, out parid_class_object varchar)
language plpgsql as $$
declare
    obj xml := coalesce(dbo.f_mlx_node('OBJECT', 'vobject', parid_object),
                        dbo.f_mlx_node('SYSTEM_OBJ', 'vobject', parid_object));
begin
    parid_class_object := (xpath('/*/@idCl', obj))[1]::text;
    if parid_class_object is null then
        raise exception 'Объекта с кодом % и классом нет', parid_object;
    end if;
end $$;

-- the top-level objects of an object plan (the vobject children of its vobjectes)
create function dbo.f_mlx_top_objects(parkind varchar) returns xml
language sql as $$
    select xmlelement(name vobjectes,
        (select xmlagg(n order by i) from dbo.t_plan p, unnest(xpath('(//vobjectes)[1]/vobject', p.plan))
            with ordinality as t(n, i)
         where p.kind_plan = parkind and p.kod_plan = 1))
$$;

-- Get_INFORM_NODE_ROOT / Get_SYSTEM_NODE_ROOT: the top-level information / system objects
create function dbo.valtavansp_get_inform_node_root() returns table (root xml)
language sql as $$ select dbo.f_mlx_top_objects('OBJECT') $$;
create function dbo.valtavansp_get_system_node_root() returns table (root xml)
language sql as $$ select dbo.f_mlx_top_objects('SYSTEM_OBJ') $$;

-- the root classes (the children with an id of the plan's root), in the plan's order
create function dbo.f_mlx_root_classes() returns table (class xml, n bigint)
language sql as $$
    select c, i from dbo.t_plan p, unnest(xpath('/*/*[@id]', p.plan)) with ordinality as t(c, i)
    where p.kind_plan = 'CLASS' and p.kod_plan = 1
$$;

-- Get_CLASSES_NODE_ROOT: the root classes under a vclasses element
create function dbo.valtavansp_get_classes_node_root() returns table (root xml)
language sql as $$
    select xmlelement(name vclasses, (select xmlagg(r.class order by r.n) from dbo.f_mlx_root_classes() r))
$$;

-- Cl_RollClass.Read_Root_Class: the root classes, name and id
create function dbo.valtavansp_read_root_class() returns table (name_class varchar, id_class bigint)
language sql as $$
    select c.name_class, c.id_class from dbo.f_mlx_root_classes() r,
        xmltable('/*' passing r.class columns name_class varchar path '@Name', id_class bigint path '@id') c
    order by r.n
$$;

-- CHECK_DOCUMENT_INTO_SECTION: how many sections (objects) hold the document (an object) among their objects.
create function dbo.valtavansp_check_document_into_section(parid_document bigint, out count_object integer)
language sql as $$
    select count(*)::integer from dbo.t_plan p,
        unnest(xpath(format('//vobject[vobject[@id="%s"]]', parid_document), p.plan)) s
    where p.kind_plan = 'OBJECT' and p.kod_plan = 1
$$;

-- CHECK_PRESENT_DOCUMENT_INTO_SECTION: how many documents (objects) the section (an object) holds.
create function dbo.valtavansp_check_present_document_into_section(parid_section bigint, out count_object bigint)
language sql as $$
    select count(*) from dbo.t_plan p,
        unnest(xpath(format('//vobject[@id="%s"]/vobject', parid_section), p.plan)) d
    where p.kind_plan = 'OBJECT' and p.kod_plan = 1
$$;

-- ===== Handbooks: flat id/name lists rebuilt from the plans =====

create function dbo.valtavansp_write_objectinf_to_hb(parid_object bigint, parname_object varchar) returns void
language sql as $$
    insert into dbo.t_hb_inform_object (id_object, name_object) values (parid_object, parname_object)
    on conflict (id_object) do update set name_object = excluded.name_object
$$;
create function dbo.valtavansp_write_object_to_hb(parid_object bigint, parname_object varchar) returns void
language sql as $$
    insert into dbo.t_hb_system_object (id_object, name_object) values (parid_object, parname_object)
    on conflict (id_object) do update set name_object = excluded.name_object
$$;
create function dbo.valtavansp_clear_hbinform_object() returns void
language sql as $$ delete from dbo.t_hb_inform_object $$;
create function dbo.valtavansp_clear_hbsystem_object() returns void
language sql as $$ delete from dbo.t_hb_system_object $$;

-- valtavanSP_ListType: the data types of parameters, by the names the grid and the combo box bind to
create function dbo.valtavansp_listtype() returns table ("NameType" varchar, "KodType" bigint)
language sql as $$ select t.name_type, t.kod_type from dbo.t_type_param t order by t.kod_type $$;

-- ===== Values of parameters =====

-- the table that keeps the values of a type code of valtavanSP_Del_Param (see dbo.t_type_param)
create function dbo.f_mlx_param_table(partype_data integer) returns varchar
language plpgsql as $$
begin
    case partype_data
        when 1 then return 't_param_int';   when 2 then return 't_param_float'; when 3 then return 't_param_string';
        when 4 then return 't_param_bit';   when 5 then return 't_param_text';  when 6 then return 't_param_bin';
        when 7 then return 't_param_datetime'; when 8 then return 't_param_method';
        when 9, 10, 11 then return 't_param_list';
        when 12 then return 't_param_hbstr'; when 13 then return 't_param_hbint'; when 14 then return 't_param_ht';
        else raise exception 'Типа данных % нет', partype_data;
    end case;
end $$;

-- ExchangeBD.DeleteParam: the value (or the rows) of a parameter of a type removed
create function dbo.valtavansp_del_param(partype_data integer, parid_param bigint) returns void
language plpgsql as $$
begin
    execute format('delete from dbo.%I where id_param = $1', dbo.f_mlx_param_table(partype_data)) using parid_param;
end $$;

-- A parameter belongs to one object: 1 when the table keeps the parameter under another object, else 0.
-- The writers return it as ERROR_COD and write nothing then.
create function dbo.f_mlx_param_taken(partable varchar, parid_param bigint, parid_object bigint) returns integer
language plpgsql as $$
declare
    owner bigint;
begin
    execute format('select id_object from dbo.%I where id_param = $1 limit 1', partable) into owner using parid_param;
    return case when owner is not null and owner <> parid_object then 1 else 0 end;
end $$;

-- WriteParam_*: the value of a parameter written, or rewritten when the parameter has one (ERROR_COD 0);
-- ERROR_COD 1: the parameter is another object's.
create function dbo.valtavansp_writeparam_int(parid_param bigint, pardate_create timestamp, parvarvalue integer,
    parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_int', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_int values (parid_param, pardate_create, parvarvalue, parid_object)
        on conflict (id_param) do update set date_create = excluded.date_create, varvalue = excluded.varvalue;
    end if;
end $$;

create function dbo.valtavansp_writeparam_float(parid_param bigint, pardate_create timestamp,
    parvarvalue double precision, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_float', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_float values (parid_param, pardate_create, parvarvalue, parid_object)
        on conflict (id_param) do update set date_create = excluded.date_create, varvalue = excluded.varvalue;
    end if;
end $$;

create function dbo.valtavansp_writeparam_string(parid_param bigint, pardate_create timestamp, parvarvalue varchar,
    parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_string', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_string values (parid_param, pardate_create, parvarvalue, parid_object)
        on conflict (id_param) do update set date_create = excluded.date_create, varvalue = excluded.varvalue;
    end if;
end $$;

create function dbo.valtavansp_writeparam_datetime(parid_param bigint, pardate_create timestamp,
    parvarvalue timestamp, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_datetime', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_datetime values (parid_param, pardate_create, parvarvalue, parid_object)
        on conflict (id_param) do update set date_create = excluded.date_create, varvalue = excluded.varvalue;
    end if;
end $$;

create function dbo.valtavansp_writeparam_bit(parid_param bigint, pardate_create timestamp, parvarvalue boolean,
    parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_bit', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_bit values (parid_param, pardate_create, parvarvalue, parid_object)
        on conflict (id_param) do update set date_create = excluded.date_create, varvalue = excluded.varvalue;
    end if;
end $$;

create function dbo.valtavansp_writeparam_text(parid_param bigint, pardate_create timestamp, parvarvalue text,
    parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_text', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_text values (parid_param, pardate_create, parvarvalue, parid_object)
        on conflict (id_param) do update set date_create = excluded.date_create, varvalue = excluded.varvalue;
    end if;
end $$;

-- a file, a method's body or a list: its name (type) and its bytes
create function dbo.f_mlx_write_blob(partable varchar, parid_param bigint, pardate_create timestamp,
    partype_value varchar, parvarvalue bytea, parid_object bigint) returns integer
language plpgsql as $$
begin
    if dbo.f_mlx_param_taken(partable, parid_param, parid_object) <> 0 then
        return 1;
    end if;
    execute format('insert into dbo.%I (id_param, date_create, type_value, varvalue, id_object) values ($1, $2, $3, $4, $5)
                    on conflict (id_param) do update set date_create = excluded.date_create,
                        type_value = excluded.type_value, varvalue = excluded.varvalue', partable)
    using parid_param, pardate_create, partype_value, parvarvalue, parid_object;
    return 0;
end $$;

create function dbo.valtavansp_writeparam_bin(parid_param bigint, pardate_create timestamp, partype_value varchar,
    parvarvalue bytea, parid_object bigint, out parerror_cod integer)
language sql as $$
    select dbo.f_mlx_write_blob('t_param_bin', parid_param, pardate_create, partype_value, parvarvalue, parid_object)
$$;
create function dbo.valtavansp_writeparam_metod(parid_param bigint, pardate_create timestamp, partype_value varchar,
    parvarvalue bytea, parid_object bigint, out parerror_cod integer)
language sql as $$
    select dbo.f_mlx_write_blob('t_param_method', parid_param, pardate_create, partype_value, parvarvalue, parid_object)
$$;
create function dbo.valtavansp_writeparam_list(parid_param bigint, pardate_create timestamp, partype_value varchar,
    parvarvalue bytea, parid_object bigint, out parerror_cod integer)
language sql as $$
    select dbo.f_mlx_write_blob('t_param_list', parid_param, pardate_create, partype_value, parvarvalue, parid_object)
$$;

-- ReadParam_*: the date written and the value of a parameter (no row when the parameter has none)
create function dbo.valtavansp_readparam_int(parid_param bigint) returns table (date_create timestamp, varvalue integer)
language sql as $$ select p.date_create, p.varvalue from dbo.t_param_int p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_float(parid_param bigint)
returns table (date_create timestamp, varvalue double precision)
language sql as $$ select p.date_create, p.varvalue from dbo.t_param_float p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_string(parid_param bigint)
returns table (date_create timestamp, varvalue varchar)
language sql as $$ select p.date_create, p.varvalue from dbo.t_param_string p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_datetime(parid_param bigint)
returns table (date_create timestamp, varvalue timestamp)
language sql as $$ select p.date_create, p.varvalue from dbo.t_param_datetime p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_bit(parid_param bigint) returns table (date_create timestamp, varvalue boolean)
language sql as $$ select p.date_create, p.varvalue from dbo.t_param_bit p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_text(parid_param bigint) returns table (date_create timestamp, varvalue text)
language sql as $$ select p.date_create, p.varvalue from dbo.t_param_text p where p.id_param = parid_param $$;

-- *_Date: the date written and the name (type) of a file, a method, a list
create function dbo.valtavansp_readparam_bin_date(parid_param bigint)
returns table (date_create timestamp, type_value varchar)
language sql as $$ select p.date_create, p.type_value from dbo.t_param_bin p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_method_date(parid_param bigint)
returns table (date_create timestamp, type_value varchar)
language sql as $$ select p.date_create, p.type_value from dbo.t_param_method p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_list_date_type(parid_param bigint)
returns table (date_create timestamp, type_value varchar)
language sql as $$ select p.date_create, p.type_value from dbo.t_param_list p where p.id_param = parid_param $$;

-- *_Type_Parent: the name (type) of a file or method and the object it belongs to
create function dbo.valtavansp_readparam_bin_type_parent(parid_param bigint)
returns table (type_value varchar, id_object bigint)
language sql as $$ select p.type_value, p.id_object from dbo.t_param_bin p where p.id_param = parid_param $$;
create function dbo.valtavansp_readparam_method_type_parent(parid_param bigint)
returns table (type_value varchar, id_object bigint)
language sql as $$ select p.type_value, p.id_object from dbo.t_param_method p where p.id_param = parid_param $$;

-- ReadParam_Bin / ReadParam_Method: the bytes of a file / a method's body; refuses a parameter that has none
create function dbo.valtavansp_readparam_bin(parid_param bigint) returns bytea
language plpgsql as $$
declare
    body bytea;
begin
    select p.varvalue into body from dbo.t_param_bin p where p.id_param = parid_param;
    if not found then
        raise exception 'Параметра-файла % нет', parid_param;
    end if;
    return body;
end $$;
create function dbo.valtavansp_readparam_method(parid_param bigint) returns bytea
language plpgsql as $$
declare
    body bytea;
begin
    select p.varvalue into body from dbo.t_param_method p where p.id_param = parid_param;
    if not found then
        raise exception 'Параметра-метода % нет', parid_param;
    end if;
    return body;
end $$;

-- GET_PARENT_*: the object that a parameter of a type belongs to
create function dbo.valtavansp_get_parent_int(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_int p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_float(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_float p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_string(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_string p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_datetime(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_datetime p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_bit(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_bit p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_text(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_text p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_bin(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_bin p where p.id_param = parid_param $$;
create function dbo.valtavansp_get_parent_method(parid_param bigint) returns table (id_object bigint)
language sql as $$ select p.id_object from dbo.t_param_method p where p.id_param = parid_param $$;

-- ===== Row-table parameters (HBStr: two strings, HBInt: two numbers, HT: a key and a string) =====

-- WriteParam_HBStr / _HBInt / _HT: one more row of the parameter (ERROR_COD 0); 1: the parameter is another object's
create function dbo.valtavansp_writeparam_hbstr(parid_param bigint, pardate_create timestamp, parvalue_1 varchar,
    parvalue_2 varchar, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_hbstr', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_hbstr (id_param, date_create, value_1, value_2, id_object)
        values (parid_param, pardate_create, parvalue_1, parvalue_2, parid_object);
    end if;
end $$;

create function dbo.valtavansp_writeparam_hbint(parid_param bigint, pardate_create timestamp, parvalue_1 bigint,
    parvalue_2 bigint, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_hbint', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_hbint (id_param, date_create, value_1, value_2, id_object)
        values (parid_param, pardate_create, parvalue_1, parvalue_2, parid_object);
    end if;
end $$;

create function dbo.valtavansp_writeparam_ht(parid_param bigint, pardate_create timestamp, parvalue_1 bigint,
    parvalue_2 varchar, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    parerror_cod := dbo.f_mlx_param_taken('t_param_ht', parid_param, parid_object);
    if parerror_cod = 0 then
        insert into dbo.t_param_ht (id_param, date_create, value_1, value_2, id_object)
        values (parid_param, pardate_create, parvalue_1, parvalue_2, parid_object);
    end if;
end $$;

-- WriteParamRow_HT: a row written only when its key (VALUE_1) is new in the parameter; ERROR_COD 2: the key is there
create function dbo.valtavansp_writeparamrow_ht(parid_param bigint, pardate_create timestamp, parvalue_1 bigint,
    parvalue_2 varchar, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_param_ht where id_param = parid_param and value_1 = parvalue_1) then
        parerror_cod := 2;
    else
        parerror_cod := dbo.valtavansp_writeparam_ht(parid_param, pardate_create, parvalue_1, parvalue_2, parid_object);
    end if;
end $$;

-- UpdateParam_HT: the string (and date) of the row with the key VALUE_1 rewritten; ERROR_COD 1: no such row
create function dbo.valtavansp_updateparam_ht(parid_param bigint, pardate_create timestamp, parvalue_1 bigint,
    parvalue_2 varchar, parid_object bigint, out parerror_cod integer)
language plpgsql as $$
begin
    update dbo.t_param_ht set value_2 = parvalue_2, date_create = pardate_create
    where id_param = parid_param and value_1 = parvalue_1 and id_object = parid_object;
    parerror_cod := case when found then 0 else 1 end;
end $$;

-- DeleteRowParam_HT: the row with the key VALUE_1 removed; ERROR_COD 1: no such row
create function dbo.valtavansp_deleterowparam_ht(parid_param bigint, parvalue_1 bigint, parid_object bigint,
    out parerror_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_param_ht where id_param = parid_param and value_1 = parvalue_1 and id_object = parid_object;
    parerror_cod := case when found then 0 else 1 end;
end $$;

-- DeleteParam_HBStr / _HBInt / _HT: every row of the parameter removed (ERROR_COD 0)
create function dbo.valtavansp_deleteparam_hbstr(parid_param bigint, out parerror_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_param_hbstr where id_param = parid_param;
    parerror_cod := 0;
end $$;
create function dbo.valtavansp_deleteparam_hbint(parid_param bigint, out parerror_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_param_hbint where id_param = parid_param;
    parerror_cod := 0;
end $$;
create function dbo.valtavansp_deleteparam_ht(parid_param bigint, out parerror_cod integer)
language plpgsql as $$
begin
    delete from dbo.t_param_ht where id_param = parid_param;
    parerror_cod := 0;
end $$;

-- ReadParam_HBStr / _HBInt / _HT: the rows of the parameter, in the order written
create function dbo.valtavansp_readparam_hbstr(parid_param bigint) returns table (value_1 varchar, value_2 varchar)
language sql as $$ select r.value_1, r.value_2 from dbo.t_param_hbstr r where r.id_param = parid_param order by r.id_row $$;
create function dbo.valtavansp_readparam_hbint(parid_param bigint) returns table (value_1 bigint, value_2 bigint)
language sql as $$ select r.value_1, r.value_2 from dbo.t_param_hbint r where r.id_param = parid_param order by r.id_row $$;
create function dbo.valtavansp_readparam_ht(parid_param bigint) returns table (value_1 bigint, value_2 varchar)
language sql as $$ select r.value_1, r.value_2 from dbo.t_param_ht r where r.id_param = parid_param order by r.id_row $$;

-- ReadParam_HBSTR_Date / _HBINT_Date / _HT_Date: the date the parameter's last row was written
create function dbo.valtavansp_readparam_hbstr_date(parid_param bigint) returns table (date_create timestamp)
language sql as $$
    select r.date_create from dbo.t_param_hbstr r where r.id_param = parid_param order by r.id_row desc limit 1
$$;
create function dbo.valtavansp_readparam_hbint_date(parid_param bigint) returns table (date_create timestamp)
language sql as $$
    select r.date_create from dbo.t_param_hbint r where r.id_param = parid_param order by r.id_row desc limit 1
$$;
create function dbo.valtavansp_readparam_ht_date(parid_param bigint) returns table (date_create timestamp)
language sql as $$
    select r.date_create from dbo.t_param_ht r where r.id_param = parid_param order by r.id_row desc limit 1
$$;

-- ===== Connection test, sound queue, links =====

-- Test_Connect: the server's id of this session (as @@SPID), never 0 when the database answers
create function dbo.valtavansp_test_connect() returns table (id_session bigint)
language sql as $$ select pg_backend_pid()::bigint $$;

-- WriteQueueSound: a sound queued for the sound server at an address and port (ERROR_COD 0)
create function dbo.valtavansp_writequeuesound(parnumber_sound integer, parport integer, parip_address varchar,
    out parerror_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_queue_sound (number_sound, port, ip_address) values (parnumber_sound, parport, parip_address);
    parerror_cod := 0;
end $$;

-- Insert_APP_FP / Delete_APP_FP: an application linked to a functional subsystem; every link of an application removed
create function dbo.valtavansp_insert_app_fp(parid_app bigint, parid_fp bigint) returns void
language sql as $$ insert into dbo.t_app_fp (id_app, id_fp) values (parid_app, parid_fp) on conflict do nothing $$;
create function dbo.valtavansp_delete_app_fp(parid_app bigint) returns void
language sql as $$ delete from dbo.t_app_fp where id_app = parid_app $$;

-- Insert_USER_BD / Delete_USER_BD: a user given a database; every user's link to a database removed
create function dbo.valtavansp_insert_user_bd(parid_user bigint, parid_bd bigint) returns void
language sql as $$ insert into dbo.t_user_bd (id_user, id_bd) values (parid_user, parid_bd) on conflict do nothing $$;
create function dbo.valtavansp_delete_user_bd(parid_bd bigint) returns void
language sql as $$ delete from dbo.t_user_bd where id_bd = parid_bd $$;

-- Insert_WORK_FP / Delete_WORK_FP: a work linked to a functional subsystem; every link of a work removed
create function dbo.valtavansp_insert_work_fp(parid_work bigint, parid_fp bigint) returns void
language sql as $$ insert into dbo.t_work_fp (id_work, id_fp) values (parid_work, parid_fp) on conflict do nothing $$;
create function dbo.valtavansp_delete_work_fp(parid_work bigint) returns void
language sql as $$ delete from dbo.t_work_fp where id_work = parid_work $$;
