-- Posts (roles) of the organisation plan.

-- WriteBD.INSERT_POST: a new post; refuses an id that is taken.
create function dbo.valtavansp_insert_post(
    parid_post bigint, parkod_post varchar, parname_post varchar, parshort_name_post varchar,
    parfk_id_number_order bigint, pardate_create timestamp, parnumber_vacancy integer, parstatus integer,
    out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_post where id_post = parid_post) then
        raise exception 'Должность с кодом % уже есть', parid_post;
    end if;
    insert into dbo.t_post (id_post, kod_post, name_post, short_name_post, fk_id_number_order, date_create,
                            number_vacancy, status)
    values (parid_post, parkod_post, parname_post, parshort_name_post, parfk_id_number_order, pardate_create,
            parnumber_vacancy, parstatus);
    parreturn_cod := 0;
end $$;

-- Pay of a role as "min=max" (Cl_REPORT_AUX_DOP.GET_PAY_ROLE); NULL for an unknown post.
create function dbo.f_take_pay_role(parid_post bigint) returns varchar
language sql as $$
    select coalesce(pay_from_position, 0)::varchar || '=' || coalesce(pay_from_position_up, 0)::varchar
    from dbo.t_post where id_post = parid_post
$$;

-- WriteBD.INSERT_UNIT: a new unit; refuses an id that is taken.
create function dbo.valtavansp_insert_unit(
    parid_unit bigint, parfull_name varchar, parshort_name varchar, pardate_create timestamp, pardescript varchar,
    parunit_funct varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_unit where id_unit = parid_unit) then
        raise exception 'Подразделение с кодом % уже есть', parid_unit;
    end if;
    insert into dbo.t_unit (id_unit, full_name, short_name, date_create, descript, unit_funct)
    values (parid_unit, parfull_name, parshort_name, pardate_create, pardescript, parunit_funct);
    parreturn_cod := 0;
end $$;

-- WriteBD.INSERT_DEPARTMENT: a new department; refuses an id that is taken.
create function dbo.valtavansp_insert_department(
    parid_department bigint, parlname varchar, parshort_name varchar, parkod_department varchar,
    parfk_id_number_order bigint, pardate_create timestamp, pardescript varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_department where id_department = parid_department) then
        raise exception 'Отдел с кодом % уже есть', parid_department;
    end if;
    insert into dbo.t_department (id_department, lname, short_name, kod_department, fk_id_number_order, date_create, descript)
    values (parid_department, parlname, parshort_name, parkod_department, parfk_id_number_order, pardate_create, pardescript);
    parreturn_cod := 0;
end $$;

-- WriteBD.INSERT_EMPLOYEE: a person on a post; refuses an id that is taken and a post that is not there.
create function dbo.valtavansp_insert_employee(
    parid_employee bigint, parfk_id_post bigint, parfk_id_person bigint, parfk_id_status bigint,
    parfk_id_doc_base bigint, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_employee where id_employee = parid_employee) then
        raise exception 'Сотрудник с кодом % уже есть', parid_employee;
    end if;
    if not exists (select 1 from dbo.t_post where id_post = parfk_id_post) then
        raise exception 'Должности с кодом % нет', parfk_id_post;
    end if;
    insert into dbo.t_employee (id_employee, fk_id_post, fk_id_person, fk_id_status, fk_id_doc_base, date_create)
    values (parid_employee, parfk_id_post, parfk_id_person, parfk_id_status, parfk_id_doc_base, pardate_create);
    parreturn_cod := 0;
end $$;

-- WriteBD.UPDATA_EMPLOYEE: the employee's post, person, status and founding document changed.
create function dbo.valtavansp_updata_employee(
    parid_employee bigint, parfk_id_post bigint, parfk_id_person bigint, parfk_id_status bigint,
    parfk_id_doc_base bigint, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_employee set fk_id_post = parfk_id_post, fk_id_person = parfk_id_person, fk_id_status = parfk_id_status,
                              fk_id_doc_base = parfk_id_doc_base, date_create = pardate_create
    where id_employee = parid_employee;
    if not found then
        raise exception 'Сотрудника с кодом % нет', parid_employee;
    end if;
    parreturn_cod := 0;
end $$;

-- WriteBD.INSERT_PERSON: a new person; refuses an id that is taken.
create function dbo.valtavansp_insert_person(
    parid_person bigint, parclock_number varchar, parfamily varchar, parname_person varchar, parpatronymic varchar,
    parinit_name varchar, parinit_patron varchar, pardate_birth date, partel varchar, paremail varchar,
    pardoc_name varchar, pardoc_series varchar, pardoc_give_org varchar, pardoc_give_date date, pareduc varchar,
    pareduc_org varchar, pareduc_god_finish varchar, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_person where id_person = parid_person) then
        raise exception 'Человек с кодом % уже есть', parid_person;
    end if;
    insert into dbo.t_person (id_person, clock_number, family, name_person, patronymic, init_name, init_patron, date_birth,
                              tel, email, doc_name, doc_series, doc_give_org, doc_give_date, educ, educ_org,
                              educ_god_finish, date_create)
    values (parid_person, parclock_number, parfamily, parname_person, parpatronymic, parinit_name, parinit_patron,
            pardate_birth, partel, paremail, pardoc_name, pardoc_series, pardoc_give_org, pardoc_give_date, pareduc,
            pareduc_org, pareduc_god_finish, pardate_create);
    parreturn_cod := 0;
end $$;

-- WriteBD.INSERT_ORDER: a new order; refuses an id that is taken.
create function dbo.valtavansp_insert_order(
    parid_order bigint, parnumber_order varchar, parname_order varchar, parfull_name_order varchar,
    pardate_order date, pardescript_order varchar, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_order where id_order = parid_order) then
        raise exception 'Приказ с кодом % уже есть', parid_order;
    end if;
    insert into dbo.t_order (id_order, number_order, name_order, full_name_order, date_order, descript_order, date_create)
    values (parid_order, parnumber_order, parname_order, parfull_name_order, pardate_order, pardescript_order,
            pardate_create);
    parreturn_cod := 0;
end $$;

-- ===== The stored XML plans (ClWriteRootClass writes them; the readers take column 0 as xml) =====

-- writes (or rewrites) one plan of a kind under its code
create function dbo.f_write_plan(parkind varchar, parkod bigint, parplan text) returns void
language sql as $$
    insert into dbo.t_plan (kind_plan, kod_plan, plan) values (parkind, parkod, xmlparse(document parplan))
    on conflict (kind_plan, kod_plan) do update set plan = excluded.plan, date_change = localtimestamp
$$;

-- WritePlanOrg: the organisation plan
create function dbo.valtavansp_write_plan_org(parid_root bigint, parplan_class text) returns void
language sql as $$ select dbo.f_write_plan('ORG', parid_root, parplan_class) $$;

-- WritePlanProcess: the process plan (1 the common plan, else a user's or a process's)
create function dbo.valtavansp_write_plan_process(parkod_plan_process bigint, parplan_process text) returns void
language sql as $$ select dbo.f_write_plan('PROCESS', parkod_plan_process, parplan_process) $$;

-- WritePlanProcessModel: the process plan of the model
create function dbo.valtavansp_write_plan_process_model(parkod_plan_process_model bigint, parplan_process_model text)
returns void
language sql as $$ select dbo.f_write_plan('PROCESS_MODEL', parkod_plan_process_model, parplan_process_model) $$;

-- WritePlanGraphModel: the graph of the model
create function dbo.valtavansp_write_plan_graph(parkod_graph_model bigint, pargraph_model text) returns void
language sql as $$ select dbo.f_write_plan('GRAPH_MODEL', parkod_graph_model, pargraph_model) $$;

-- WriteGraphInput: the graph of input elements
create function dbo.valtavansp_write_graph_input(parkod_graph bigint, pargraph_input text) returns void
language sql as $$ select dbo.f_write_plan('GRAPH_INPUT', parkod_graph, pargraph_input) $$;

-- WritePlanPartlyProcess: a user's partial process plan
create function dbo.valtavansp_write_plan_partly_process(parid_user bigint, parplan_process text) returns void
language sql as $$ select dbo.f_write_plan('PARTLY_PROCESS', parid_user, parplan_process) $$;

-- the plan of a kind under its code: one row, or none
create function dbo.f_get_plan(parkind varchar, parkod bigint) returns table (plan xml)
language sql as $$ select p.plan from dbo.t_plan p where p.kind_plan = parkind and p.kod_plan = parkod $$;

create function dbo.valtavansp_get_plan_organization(parid_org bigint) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('ORG', parid_org) $$;

create function dbo.valtavansp_get_plan_processes(parid_process bigint) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('PROCESS', parid_process) $$;

create function dbo.valtavansp_get_plan_processes_model(parid_process bigint) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('PROCESS_MODEL', parid_process) $$;

create function dbo.valtavansp_get_graph_model(parkod_graph_model bigint) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('GRAPH_MODEL', parkod_graph_model) $$;

create function dbo.valtavansp_get_graph_input(parkod_graph bigint) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('GRAPH_INPUT', parkod_graph) $$;

create function dbo.valtavansp_get_plan_partly_processes(parid_user bigint) returns table (plan xml)
language sql as $$ select * from dbo.f_get_plan('PARTLY_PROCESS', parid_user) $$;
