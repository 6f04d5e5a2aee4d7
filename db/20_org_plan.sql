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

-- WriteNameClass: the root class (the organisation plan under its code) renamed; ERROR_COD 0 renamed, 1 no such plan.
create function dbo.valtavansp_write_root_name_class(parid_own bigint, parname_class varchar, out parerror_cod integer)
language plpgsql as $$
declare
    v_plan text;
    v_tag text;
    v_name text;
begin
    select p.plan::text into v_plan from dbo.t_plan p where p.kind_plan = 'ORG' and p.kod_plan = parid_own;
    if v_plan is null then
        parerror_cod := 1;
        return;
    end if;
    -- the name as an attribute, escaped as XML writes it: Name="..."
    v_name := substring(xmlelement(name x, xmlattributes(parname_class as "Name"))::text from '^<x (Name="[^"]*")');
    v_tag := substring(v_plan from '<[^?!][^>]*>');
    if v_tag ~ '\sName\s*=\s*("[^"]*"|''[^'']*'')' then
        v_tag := regexp_replace(v_tag, '\sName\s*=\s*("[^"]*"|''[^'']*'')', ' ' || replace(v_name, '\', '\\'));
    else
        v_tag := regexp_replace(v_tag, '^(<[^\s/>]+)', '\1 ' || replace(v_name, '\', '\\'));
    end if;
    update dbo.t_plan set plan = xmlparse(document regexp_replace(v_plan, '<[^?!][^>]*>', replace(v_tag, '\', '\\'))),
                          date_change = localtimestamp
    where kind_plan = 'ORG' and kod_plan = parid_own;
    parerror_cod := 0;
end $$;

-- InsertRelateClass: elements of an imported root class with their fathers; an element's row is rewritten.
create function dbo.insertto_trelate_class_id(partemptablerelate dbo.relateclasstype[]) returns void
language sql as $$
    insert into dbo.t_relate_class (id, id_f)
    select r.id, r.id_f from unnest(partemptablerelate) r
    on conflict (id) do update set id_f = excluded.id_f
$$;

-- ===== Users: logins, the users online, the session's current process and role =====
-- Passwords are kept and compared as the callers send them: Insert_LOG_USER and the login checks both get the text
-- that the user typed (no caller hashes it; GaldaZa's MD5 is for the hash codes of events).

-- the user of a login, or NULL
create function dbo.f_user_of_login(parlogin varchar) returns bigint
language sql as $$ select u.id_user from dbo.t_user u where u.log_user = parlogin $$;

-- the user of a login and password whose time limit has not run out, or NULL
create function dbo.f_user_of_login_password(parlogin varchar, parpswd varchar) returns bigint
language sql as $$
    select u.id_user from dbo.t_user u
    where u.log_user = parlogin and u.password_user = parpswd and (u.date_limit is null or u.date_limit >= localtimestamp)
$$;

-- AuthUser: the number of users with this login and password (0 refused).
create function dbo.valtavansp_check_loginpassword_user(parlogin varchar, parpswd varchar, out parcountuser integer)
language sql as $$ select count(dbo.f_user_of_login_password(parlogin, parpswd))::integer $$;

-- AuthUserNew: a login into the users online. The users silent longer than TIME_PAUSE minutes leave the list first.
-- CountUser: 1 admitted (the user is online now), 0 wrong login or password, -1 LIMIT_USER users are online already,
-- -2 the user is online already.
create function dbo.valtavansp_check_loginpassword_user_new(
    parlogin varchar, parpswd varchar, parlimit_user integer, partime_pause integer, out parcountuser integer)
language plpgsql as $$
declare
    v_user bigint := dbo.f_user_of_login_password(parlogin, parpswd);
begin
    if v_user is null then
        parcountuser := 0;
        return;
    end if;
    delete from dbo.t_online_user where date_last < localtimestamp - make_interval(mins => partime_pause);
    if exists (select 1 from dbo.t_online_user where id_user = v_user) then
        parcountuser := -2;
    elsif (select count(*) from dbo.t_online_user) >= parlimit_user then
        parcountuser := -1;
    else
        insert into dbo.t_online_user (id_user) values (v_user);
        parcountuser := 1;
    end if;
end $$;

-- Check_LoginPassword_User_And_Delete: as AuthUserNew, but the user's earlier session is deleted and the user logs in anew.
create function dbo.valtavansp_check_loginpassword_user_and_delete(
    parlogin varchar, parpswd varchar, parlimit_user integer, partime_pause integer, out parcountuser integer)
language plpgsql as $$
declare
    v_user bigint := dbo.f_user_of_login_password(parlogin, parpswd);
begin
    if v_user is null then
        parcountuser := 0;
        return;
    end if;
    delete from dbo.t_online_user
    where id_user = v_user or date_last < localtimestamp - make_interval(mins => partime_pause);
    if (select count(*) from dbo.t_online_user) >= parlimit_user then
        parcountuser := -1;
    else
        insert into dbo.t_online_user (id_user) values (v_user);
        parcountuser := 1;
    end if;
end $$;

-- Update_Online_User: the user's sign of life. RETURN_COD 0 noted, 1 the user is not online.
create function dbo.valtavansp_update_online_user(parlogin varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_online_user set date_last = localtimestamp where id_user = dbo.f_user_of_login(parlogin);
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- Remove_Online_User: the user leaves the system.
create function dbo.valtavansp_remove_online_user(parlogin varchar) returns void
language sql as $$ delete from dbo.t_online_user where id_user = dbo.f_user_of_login(parlogin) $$;

-- ReadRollOnlinetUser: the users online (the record's id, the user's id), in the order they came.
create function dbo.valtavansp_read_list_online_user()
returns table (id_current_user bigint, id_user bigint)
language sql as $$ select o.id_current_user, o.id_user from dbo.t_online_user o order by o.id_current_user $$;

-- TRUNCATE_Table_OnlinetUser: nobody is online.
create function dbo.valtavansp_truncate_table_onlineuser() returns void
language sql as $$ delete from dbo.t_online_user $$;

-- DeleteOnlineUser: one record of the users online.
create function dbo.valtavansp_delete_online_user(parid_current_user bigint) returns void
language sql as $$ delete from dbo.t_online_user where id_current_user = parid_current_user $$;

-- the posts of a user (a person): those of the person's employees; a super-user's post has status 9
create function dbo.f_post_of_login(parlogin varchar, paras_su boolean) returns bigint
language sql as $$
    select coalesce((
        select e.fk_id_post
        from dbo.t_user u
        join dbo.t_employee e on e.fk_id_person = u.id_user
        join dbo.t_post p on p.id_post = e.fk_id_post
        where u.log_user = parlogin and (not paras_su or p.status = 9)
        order by p.status = 9, e.id_employee
        limit 1), 0)
$$;

-- GET_ID_POST_CURRENT_USER / GET_ID_POST_BY_LOGIN: the user's post (an ordinary one first), 0 if the user has none.
create function dbo.valtavansp_get_id_post_current_user(parlog_user varchar, out parreturn_id_post bigint)
language sql as $$ select dbo.f_post_of_login(parlog_user, false) $$;

create function dbo.valtavansp_get_id_post_by_login(parlogin varchar, out parid_role bigint)
language sql as $$ select dbo.f_post_of_login(parlogin, false) $$;

-- GET_ID_POST_CURRENT_USER_AS_SU: the user's super-user post (status 9), 0 if the user has none.
create function dbo.valtavansp_get_id_post_current_user_as_su(parlog_user varchar, out parreturn_id_post bigint)
language sql as $$ select dbo.f_post_of_login(parlog_user, true) $$;

-- CHECK_ACCESS_USER_TO_ROLE: how many of the user's employees hold the role (0: no access).
create function dbo.valtavansp_check_access_user_to_role(parlogin varchar, parcurrent_role bigint, out parcountuser integer)
language sql as $$
    select count(*)::integer from dbo.t_user u join dbo.t_employee e on e.fk_id_person = u.id_user
    where u.log_user = parlogin and e.fk_id_post = parcurrent_role
$$;

-- GET_STATUS_ROLE / GET_STATUS_POST: the post's status (1 chief, 9 super-user, 0 other), -1 for a post that is not there.
create function dbo.valtavansp_get_status_role(parrole bigint, out parstatus_role integer)
language sql as $$ select coalesce((select p.status from dbo.t_post p where p.id_post = parrole), -1) $$;

create function dbo.valtavansp_get_status_post(parid_post bigint, out parreturn_status integer)
language sql as $$ select coalesce((select p.status from dbo.t_post p where p.id_post = parid_post), -1) $$;

-- GetNumberVacancyRole / GET_NUMBER_VACANCY_POST: the post's number of staff units (the role's resources); 0 if none.
create function dbo.valtavansp_get_number_vacancy_role(parid_post bigint, out parnumber_vacancy_role integer)
language sql as $$ select coalesce((select p.number_vacancy from dbo.t_post p where p.id_post = parid_post), 0) $$;

create function dbo.valtavansp_get_number_vacancy_post(parid_post bigint, out parreturn_number integer)
language sql as $$ select coalesce((select p.number_vacancy from dbo.t_post p where p.id_post = parid_post), 0) $$;

-- WriteCurrentProc / WriteCurrentRole: the session's current process and role; refuses a login that is not there.
create function dbo.valtavansp_write_current_proc(parlogin varchar, parcurrent_proc bigint) returns void
language plpgsql as $$
declare
    v_user bigint := dbo.f_user_of_login(parlogin);
begin
    if v_user is null then
        raise exception 'Пользователя с логином % нет', parlogin;
    end if;
    insert into dbo.t_user_current (id_user, cur_proc) values (v_user, parcurrent_proc)
    on conflict (id_user) do update set cur_proc = excluded.cur_proc;
end $$;

create function dbo.valtavansp_write_current_role(parlogin varchar, parcurrent_role bigint) returns void
language plpgsql as $$
declare
    v_user bigint := dbo.f_user_of_login(parlogin);
begin
    if v_user is null then
        raise exception 'Пользователя с логином % нет', parlogin;
    end if;
    insert into dbo.t_user_current (id_user, cur_role) values (v_user, parcurrent_role)
    on conflict (id_user) do update set cur_role = excluded.cur_role;
end $$;

-- GetCurrentProcedure / GetCurrentRole: the session's current process and role, 0 if none was chosen.
create function dbo.valtavansp_get_current_proc(parlogin varchar, out parcurrent_proc bigint)
language sql as $$
    select coalesce((select c.cur_proc from dbo.t_user_current c where c.id_user = dbo.f_user_of_login(parlogin)), 0)
$$;

create function dbo.valtavansp_get_current_role(parlogin varchar, out parcurrent_role bigint)
language sql as $$
    select coalesce((select c.cur_role from dbo.t_user_current c where c.id_user = dbo.f_user_of_login(parlogin)), 0)
$$;

-- GetNameCurrentProcedure / GetNameCurrentRole: the names of a process and of a post, '' if not there.
create function dbo.valtavansp_get_name_current_proc(parid_bp bigint, out parname_current_proc varchar)
language sql as $$ select coalesce((select b.name_bp from dbo.t_bp b where b.id_bp = parid_bp), '') $$;

create function dbo.valtavansp_get_name_current_role(parid_post bigint, out parname_current_role varchar)
language sql as $$ select coalesce((select p.name_post from dbo.t_post p where p.id_post = parid_post), '') $$;

-- GET_NAME_ROLE_BY_ID_BP: "name of the process's post#@$name of the process" (the callers split it on "#@$").
create function dbo.valtavansp_get_name_role_by_id_bp(parid_bp bigint, out parname_role varchar)
language sql as $$
    select coalesce((select coalesce(p.name_post, '') || '#@$' || b.name_bp
                     from dbo.t_bp b left join dbo.t_post p on p.id_post = b.fk_id_post where b.id_bp = parid_bp), '#@$')
$$;

-- GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS: the same for a procedure of a sub-process (a t_bp row with fk_id_sub_process);
-- '#@$' for one that is not there or is a procedure of the main plan.
create function dbo.valtavansp_get_name_role_by_id_bp_for_subprocess(parid_bp bigint, out parname_role varchar)
language sql as $$
    select coalesce((select coalesce(p.name_post, '') || '#@$' || b.name_bp
                     from dbo.t_bp b left join dbo.t_post p on p.id_post = b.fk_id_post
                     where b.id_bp = parid_bp and b.fk_id_sub_process is not null), '#@$')
$$;

-- ===== Selections of a user: units (TSELECT) and processes (TSELECT_PROC) =====

-- INSERT_USER_UNIT_TO_TSELECT_UNIT: a unit into the user's selection (once).
create function dbo.valtavansp_insert_select_unit(parid_user bigint, parid_unit bigint) returns void
language sql as $$
    insert into dbo.t_select_unit (id_user, id_unit) values (parid_user, parid_unit) on conflict do nothing
$$;

-- DELETE_FROM_TSELECT: a unit out of the user's selection.
create function dbo.valtavansp_delete_from_tselect(parid_user bigint, parid_unit bigint) returns void
language sql as $$ delete from dbo.t_select_unit where id_user = parid_user and id_unit = parid_unit $$;

-- CLEAR_TSELECT_FOR_USER: the user's selection emptied.
create function dbo.valtavansp_clear_tselect_for_user(parid_user bigint) returns void
language sql as $$ delete from dbo.t_select_unit where id_user = parid_user $$;

-- ReadRollSelectedUnit: the user's units (name, id) by name; the name from t_unit, else from the organisation plan.
create function dbo.valtavansp_read_roll_selected_unit(parid_user bigint)
returns table (name_unit text, id_unit bigint)
language sql as $$
    select coalesce(u.full_name::text,
                    (select x.name from dbo.t_plan p,
                         xmltable('//vroot' passing p.plan columns id text path '@id', name text path '@Name') x
                     where p.kind_plan = 'ORG' and p.kod_plan = 1 and x.id = s.id_unit::text limit 1), ''), s.id_unit
    from dbo.t_select_unit s left join dbo.t_unit u on u.id_unit = s.id_unit
    where s.id_user = parid_user
    order by 1, 2
$$;

-- INSERT_USER_PROC_TO_TSELECT_PROC: a process into the user's selection. RETURN_COD 0 added, 1 it is there already.
create function dbo.valtavansp_insert_bp_for_post(parid_user bigint, parid_proc bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_select_proc (id_user, id_proc) values (parid_user, parid_proc) on conflict do nothing;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- CLEAR_BP_FOR_POST: the user's process selection emptied.
create function dbo.valtavansp_clear_bp_for_post(parid_user bigint) returns void
language sql as $$ delete from dbo.t_select_proc where id_user = parid_user $$;

-- ===== Readers of the organisation plan (the plan of code 1), the posts and their states =====

-- READ_PLAN_UNIT: a unit's part of the organisation plan (the unit's vroot with all below it); no row for a unit not there.
create function dbo.valtavansp_get_graf_unit(parid_unit bigint) returns table (plan xml)
language sql as $$
    select x.node from dbo.t_plan p,
        lateral (select (xpath('//vroot[@id="' || parid_unit || '"]', p.plan))[1] as node) x
    where p.kind_plan = 'ORG' and p.kod_plan = 1 and x.node is not null
$$;

-- GET_GRAF_POST_FROM_UNIT: the names of the posts right under a unit in the organisation plan, NULL if it has none.
create function dbo.valtavansp_get_graf_post_from_unit(parid_unit varchar) returns table (name_post text)
language sql as $$
    select (select string_agg(x.name, ', ' order by x.n)
            from dbo.t_plan p,
                 xmltable(('//vroot[@id="' || parid_unit::bigint || '"]/vroot[@type="post"]') passing p.plan
                          columns n for ordinality, name text path '@Name') x
            where p.kind_plan = 'ORG' and p.kod_plan = 1)
$$;

-- Cl_RollRole.ReadRollRole: all posts (name, id) by name.
create function dbo.valtavansp_get_list_post() returns table (name_post varchar, id_post bigint)
language sql as $$ select p.name_post, p.id_post from dbo.t_post p order by p.name_post, p.id_post $$;

-- Cl_Roll_State.ReadRollState: the states of a post (name, id) by name.
create function dbo.valtavansp_read_roll_state() returns table (name_state varchar, id_state bigint)
language sql as $$ select s.name_state, s.id_state from dbo.t_state s order by s.name_state, s.id_state $$;

-- TAKE_STATUS_ELEMENT: the name of a state; one row, NULL for a state that is not there.
create function dbo.valtavansp_take_status_element(parid_status bigint) returns table (name_state varchar)
language sql as $$ select (select s.name_state from dbo.t_state s where s.id_state = parid_status) $$;

-- ===== Report lists and lookups of processes and blocks =====

-- ReadRollBPForReport, Cl_RollBP.ReadRollBP: the processes of a post (name, id); ReadRollBPForCombobox names no post:
-- every process.
create function dbo.valtavansp_read_roll_bp(parfk_id_post bigint default null) returns table (name_bp varchar, id_bp bigint)
language sql as $$
    select b.name_bp, b.id_bp from dbo.t_bp b
    where parfk_id_post is null or b.fk_id_post = parfk_id_post order by b.name_bp, b.id_bp
$$;

-- ReadRollBO_TYPE_4_5_ForReport: the blocks of types 4 and 5 of a process (name, id, type).
create function dbo.valtavansp_read_roll_bo_type_4_5(parfk_id_bp bigint)
returns table (name_bo varchar, id_bo bigint, kod_type_bo integer)
language sql as $$
    select o.name_bo, o.id_bo, o.kod_type_bo from dbo.t_bo o
    where o.fk_id_bp = parfk_id_bp and o.kod_type_bo in (4, 5) order by o.name_bo, o.id_bo
$$;

-- GET_KOD_TYPE_BO: the type of a block, 0 for a block that is not there.
create function dbo.valtavansp_get_kod_type_bo(parid_bo bigint, out parreturn_type_bo integer)
language sql as $$ select coalesce((select o.kod_type_bo from dbo.t_bo o where o.id_bo = parid_bo), 0) $$;

-- ===== Report tables: units, posts and processes; the posts under a unit =====

create function dbo.valtavansp_truncate_relate_unit_post_proc() returns void
language sql as $$ delete from dbo.t_relate_unit_post_proc $$;

-- RETURN_COD 0 written, 1 the row is there already
create function dbo.valtavansp_insert_relate_unit_post_proc(
    parid_unit bigint, parid_post bigint, parid_proc bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_relate_unit_post_proc (id_unit, id_post, id_proc) values (parid_unit, parid_post, parid_proc)
    on conflict do nothing;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

create function dbo.valtavansp_truncate_relate_sub_post() returns void
language sql as $$ delete from dbo.t_relate_sub_post $$;

-- RETURN_COD 0 written, 1 the post is there already
create function dbo.valtavansp_insert_relate_sub_post(parid_post bigint, out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_relate_sub_post (id_post) values (parid_post) on conflict do nothing;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- ===== Blocks of a process written from the diagram editor, the received operations, the settings =====

-- UPDATA_OPERATION: a block of the diagram rewritten, or written if it is new.
-- RETURN_COD 0 rewritten, 1 written anew, 4 no such process.
create function dbo.valtavansp_updata_operation(
    parid_bo bigint, parfk_id_bp bigint, parname_bo varchar, parkod_type_bo integer, parpos_left integer,
    parpos_top integer, parsygn_y integer, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_bo set fk_id_bp = parfk_id_bp, name_bo = parname_bo, kod_type_bo = parkod_type_bo, pos_left = parpos_left,
                        pos_top = parpos_top, sygn_y = coalesce(parsygn_y, 0), date_create = pardate_create
    where id_bo = parid_bo;
    if found then
        parreturn_cod := 0;
    elsif not exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp) then
        parreturn_cod := 4;
    else
        insert into dbo.t_bo (id_bo, fk_id_bp, name_bo, kod_type_bo, pos_left, pos_top, sygn_y, date_create)
        values (parid_bo, parfk_id_bp, parname_bo, parkod_type_bo, parpos_left, parpos_top, coalesce(parsygn_y, 0),
                pardate_create);
        parreturn_cod := 1;
    end if;
end $$;

-- UPDATA_BO: a block's name, type and place changed (its sign Y stays). RETURN_COD 0 changed, 1 no such block.
create function dbo.valtavansp_updata_bo(
    parid_bo bigint, parfk_id_bp bigint, parname_bo varchar, parkod_type_bo integer, parpos_left integer,
    parpos_top integer, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    update dbo.t_bo set fk_id_bp = parfk_id_bp, name_bo = parname_bo, kod_type_bo = parkod_type_bo, pos_left = parpos_left,
                        pos_top = parpos_top, date_create = pardate_create
    where id_bo = parid_bo;
    parreturn_cod := case when found then 0 else 1 end;
end $$;

-- DELETE_BO: all blocks of a process.
create function dbo.valtavansp_delete_bo(parfk_id_bp bigint) returns void
language sql as $$ delete from dbo.t_bo where fk_id_bp = parfk_id_bp $$;

-- DELETE_GRAPH_ELEMENT: an element of a tree (input graph) out of the table of elements and their fathers.
create function dbo.valtavansp_delete_graph_element(parid_elem bigint) returns void
language sql as $$ delete from dbo.t_relate_class where id = parid_elem $$;

-- TRUNCATE_TOPERATION_RECEIVE / INSERT_BO_TO_OPERATION_RECEIV: the list of operations received from the editor.
create function dbo.valtavansp_truncate_toperation_receive() returns void
language sql as $$ delete from dbo.t_operation_receive $$;

create function dbo.valtavansp_insert_bo_to_toperation_receive(parid_bo bigint, parfk_id_bp bigint) returns void
language sql as $$
    insert into dbo.t_operation_receive (id_bo, fk_id_bp) values (parid_bo, parfk_id_bp) on conflict do nothing
$$;

-- UPDATE_SIZE_FONT / GET_FONT_SIZE: the font size of the user interface (0 while none was set).
create function dbo.valtavansp_update_size_font(parfont_size integer, out parreturn_cod integer)
language plpgsql as $$
begin
    insert into dbo.t_setting (id_setting, font_size) values (1, parfont_size)
    on conflict (id_setting) do update set font_size = excluded.font_size;
    parreturn_cod := 0;
end $$;

create function dbo.valtavansp_get_font_size(out parreturn_font_size integer)
language sql as $$ select coalesce((select s.font_size from dbo.t_setting s where s.id_setting = 1), 0) $$;

-- ===== The head of a modelling run and its readers (the run's other tables come with the simulator) =====

-- INSERT_MODELING_HEAD: the head of a run with its process plan and its centres; refuses a run key that is taken.
create function dbo.valtavansp_insert_modeling_head(
    pardate_time varchar, parnumber_event integer, parperiod integer, parstring_event varchar,
    parplan_process_model text, partype_stream integer, parplan_center text, parsign_unit_time integer,
    parid_start_event_total_process bigint, parmark_run integer, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_modeling_head where date_time = pardate_time) then
        raise exception 'Прогон % уже есть', pardate_time;
    end if;
    insert into dbo.t_modeling_head (date_time, number_event, period, string_event, plan_process_model, type_stream,
                                     plan_center, sign_unit_time, id_start_event_total_process, mark_run)
    values (pardate_time, parnumber_event, parperiod, parstring_event, xmlparse(document parplan_process_model),
            partype_stream, xmlparse(document parplan_center), parsign_unit_time, parid_start_event_total_process,
            parmark_run);
    parreturn_cod := 0;
end $$;

-- READ_PLAN_PROCESS_RUN / _BY_DATE_TIME: the process plan of a run, by its id or by its key.
create function dbo.valtavansp_get_plan_processes_run(parid_modeling bigint) returns table (plan xml)
language sql as $$ select h.plan_process_model from dbo.t_modeling_head h where h.id_modeling = parid_modeling $$;

create function dbo.valtavansp_get_plan_processes_run_by_date_time(pardate_time varchar) returns table (plan xml)
language sql as $$ select h.plan_process_model from dbo.t_modeling_head h where h.date_time = pardate_time $$;

-- GET_RATE_TIME_FOR_RUN / _PAR_STRING: the unit of the run's time (1 seconds, 2 minutes, 0 hours), -1 for no such run.
create function dbo.valtavansp_get_rate_time_for_run(parid_modeling bigint, out parreturn_rate_time integer)
language sql as $$
    select coalesce((select h.sign_unit_time from dbo.t_modeling_head h where h.id_modeling = parid_modeling), -1)
$$;

create function dbo.valtavansp_get_rate_time_for_run_par_string(pardate_time varchar, out parreturn_rate_time integer)
language sql as $$
    select coalesce((select h.sign_unit_time from dbo.t_modeling_head h where h.date_time = pardate_time), -1)
$$;

-- GetNameUnitTime: the name of the unit of the run's time, '' for no such run.
create function dbo.valtavansp_get_name_current_unit_time(pardate_time varchar, out parreturn_name_time varchar)
language sql as $$
    select coalesce((select case h.sign_unit_time when 0 then 'час.' when 1 then 'сек.' when 2 then 'мин.' else '' end
                     from dbo.t_modeling_head h where h.date_time = pardate_time), '')
$$;
