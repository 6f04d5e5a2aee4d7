-- The project's database (tables, table types, sequences) in PostgreSQL's dialect.
-- Every procedure that the C# calls is a function in schema dbo (db/*.sql); one table per entity.
create schema if not exists dbo;

-- identifiers of classes, objects and nodes (valtavanSP_Get_ID_CLASS)
create sequence dbo.seq_id_class start 1000;

-- dbo.ProcRunType: a list of processes with their hash codes, passed as a table-valued parameter
create type dbo.procruntype as (id_proc bigint, h_kod integer);

-- posts (roles) of the organisation plan, with the pay of the post
create table dbo.t_post (
    id_post bigint primary key,
    kod_post varchar(100),
    name_post varchar(1000) not null,
    short_name_post varchar(500),
    fk_id_number_order bigint,
    date_create timestamp,
    number_vacancy integer not null default 1,
    status integer not null default 0,
    salary_type integer not null default 1,
    pay_from_position numeric(12, 2),
    pay_from_position_up numeric(12, 2)
);

-- objects of operations (material items): the object's hierarchy is kept as an XML tree of vroot nodes
create table dbo.t_object_operation (
    id_object bigint primary key,
    type_object integer not null,
    name_object varchar(500) not null,
    structure xml not null
);

-- resources of operations (time costs, machine loading) with their bounds
create table dbo.t_resource_operation (
    id_aux bigserial primary key,
    id_procedure bigint not null,
    id_operation bigint not null,
    name_resource varchar(500) not null,
    unit_measure varchar(150),
    max_value double precision,
    min_value double precision,
    mark_sum integer not null default 0
);

-- the APMK (MelvaLix) event journal
create table dbo.apmk_journal (
    id_record serial primary key,
    date_event timestamp not null default localtimestamp,
    kod_event integer not null,
    name_event varchar(300),
    id_user bigint
);

-- ===== The core entities that every GaldaZa area shares (organisation, users, processes, blocks, plans) =====

-- units (subdivisions) of the organisation plan
create table dbo.t_unit (
    id_unit bigint primary key,
    full_name varchar(1000) not null,
    short_name varchar(300),
    date_create timestamp,
    descript varchar(1500),
    unit_funct varchar(1000)
);

-- departments
create table dbo.t_department (
    id_department bigint primary key,
    lname varchar(1000) not null,
    short_name varchar(300),
    kod_department varchar(150),
    fk_id_number_order bigint,
    date_create timestamp,
    descript varchar(1500)
);

-- persons (the people behind employees)
create table dbo.t_person (
    id_person bigint primary key,
    clock_number varchar(100),
    family varchar(50),
    name_person varchar(50),
    patronymic varchar(50),
    init_name varchar(2),
    init_patron varchar(2),
    date_birth date,
    tel varchar(20),
    email varchar(100),
    doc_name varchar(50),
    doc_series varchar(50),
    doc_give_org varchar(300),
    doc_give_date date,
    educ varchar(200),
    educ_org varchar(500),
    educ_god_finish varchar(4),
    date_create timestamp
);

-- orders (the documents that found units, departments and posts)
create table dbo.t_order (
    id_order bigint primary key,
    number_order varchar(500),
    name_order varchar(500),
    full_name_order varchar(1500),
    date_order date,
    descript_order varchar(500),
    date_create timestamp
);

-- employees: a person on a post; a dismissed employee keeps the row with the order and date of dismissal (_miss)
create table dbo.t_employee (
    id_employee bigint primary key,
    fk_id_post bigint not null,
    fk_id_person bigint,
    fk_id_status bigint,
    fk_id_doc_base bigint,
    date_create timestamp,
    fk_id_doc_base_miss bigint,
    date_miss timestamp
);

-- users of both libraries (MelvaLix's Insert_LOG_USER writes them; GaldaZa logs in with them).
-- A GaldaZa user is a person: id_user = t_person.id_person; the user's posts are those of the person's employees.
create table dbo.t_user (
    id_user bigint primary key,
    log_user varchar(150) not null unique,
    password_user varchar(150),
    id_user_status integer,
    date_limit timestamp
);

-- business processes (procedures, tBP), each of a post; a procedure of a sub-process has fk_id_sub_process, one of
-- the main process plan has none
create table dbo.t_bp (
    id_bp bigint primary key,
    name_bp varchar(500) not null,
    full_name_bp varchar(1000),
    priority integer not null default 0,
    date_create timestamp,
    description varchar(1500),
    fk_id_post bigint,
    type_bp integer not null default 0,
    fk_id_sub_process bigint
);

-- blocks of a process (business operations and events, tBO); kod_type_bo: 1 operation, 2/3 decisions, 4-7 events, ...
create table dbo.t_bo (
    id_bo bigint primary key,
    fk_id_bp bigint not null,
    name_bo varchar(500) not null,
    kod_type_bo integer not null,
    pos_left integer,
    pos_top integer,
    sygn_y integer,
    date_create timestamp
);

-- connections (arrows) between the blocks of a process (tCONNECT)
create table dbo.t_connect (
    id_connect bigint primary key,
    fk_id_bp bigint not null,
    type_connect integer,
    id_start_bo bigint not null,
    id_fin_bo bigint not null,
    tag_y_n integer,
    data_figures varchar(1000)
);

-- stored XML plans: kind_plan ('ORG', 'PROCESS', 'PROCESS_MODEL', 'GRAPH_MODEL', 'GRAPH_INPUT', 'PARTLY_PROCESS'), keyed by kod
create table dbo.t_plan (
    kind_plan varchar(30) not null,
    kod_plan bigint not null,
    plan xml not null,
    date_change timestamp not null default localtimestamp,
    primary key (kind_plan, kod_plan)
);

-- ===== Area K: check list of events =====

-- the event register of the check list (TREG_EVENT): each record is one state of an event of a launched process
-- (its token) for a post and a user. SOST_EVENT 1 launched, 2 rewritten to a user, 3 paused, 4 resumed,
-- 5 priority rewrite; PRIZ_TABLE 1 in the post's (team's) list, 2 in a user's list, 0 left (history).
create table dbo.treg_event (
    id_aux bigserial primary key,
    id_role bigint not null,
    id_user bigint not null default 0,
    id_bp bigint not null,
    id_event bigint not null,
    token varchar(10) not null default '0',
    sost_event integer not null,
    id_event_out bigint not null default 0,
    priz_table integer not null,
    motive integer not null default 0,
    date_event timestamp not null default localtimestamp
);

-- each user's check-list state: MARK_ACTIVE right to rewrite, MARK_FREEDOM the user is free, MOTIVE the pause reason
create table dbo.t_user_state_checklist (
    id_user bigint primary key,
    mark_active integer not null default 0,
    mark_freedom integer not null default 1,
    motive integer not null default 0,
    date_change timestamp not null default localtimestamp
);

-- reasons (motives) of a pause in the check list
create table dbo.t_motive (
    kod_motive integer primary key,
    name_motive varchar(150) not null
);
insert into dbo.t_motive (kod_motive, name_motive) values
    (1, 'Перерыв'), (2, 'Обед'), (3, 'Совещание'), (4, 'Ожидание документов'), (5, 'Служебное задание');

-- ===== Area G: objects, documents, tools and modifiers of operations =====

-- documents of operations (technology cards, operation cards): the document's tree is an XML of vroot nodes
create table dbo.t_document_operation (
    id_doc bigint primary key,
    name_doc varchar(500) not null,
    structure xml not null
);

-- tools of operations: the tool's tree is an XML of vroot nodes
create table dbo.t_tool_operation (
    id_tool bigint primary key,
    name_tool varchar(500) not null,
    structure xml not null
);

-- design parameters of an object (a node id_object of the tree of the object id_main_object) with their bounds
create table dbo.t_param_object_operation (
    id_aux bigserial primary key,
    id_main_object bigint not null,
    id_object bigint not null,
    name_param varchar(500) not null,
    unit_measure varchar(150),
    max_value double precision,
    min_value double precision,
    mark_sum integer not null default 0
);

-- objects bound to an operation (a block of t_bo): kind_link 0 the main object (one an operation), 1 input, 2 output objects
create table dbo.t_object_for_operation (
    id_aux bigserial primary key,
    id_operation bigint not null,
    kind_link integer not null,
    kod_type_event integer,
    id_main_object bigint not null,
    id_object bigint not null,
    name_object varchar(500)
);
create unique index t_object_for_operation_main on dbo.t_object_for_operation (id_operation) where kind_link = 0;

-- the document (a node id_doc of the document id_main_doc) of an operation
create table dbo.t_document_for_operation (
    id_operation bigint primary key,
    id_main_doc bigint not null,
    id_doc bigint not null,
    name_document varchar(500)
);

-- the tool (a node id_tool of the tool id_main_tool) of an operation
create table dbo.t_tool_for_operation (
    id_operation bigint primary key,
    id_main_tool bigint not null,
    id_tool bigint not null,
    name_tool varchar(500)
);

-- working parameters of an object for an operation (set up before a run; whole-number bounds)
create table dbo.t_work_param_operation (
    id_aux bigserial primary key,
    id_operation bigint not null,
    id_main_object bigint not null,
    id_object bigint not null,
    name_param varchar(500) not null,
    unit_measure varchar(150),
    max_value bigint,
    min_value bigint,
    mark_sum integer not null default 0
);

-- values of object parameters sampled in a modelling run (run key date_time "yyyyMMdd_HHmmss"), one row a token
create table dbo.t_modeling_work_param (
    id_aux bigserial primary key,
    date_time varchar(15) not null,
    id_proc bigint not null,
    id_operation bigint not null,
    id_main_object bigint not null,
    id_object bigint not null,
    name_param varchar(500) not null,
    unit_measure varchar(150),
    value_param double precision not null,
    mark_sum integer not null default 0,
    token bigint
);

-- values of operation resources sampled in a modelling run, one row a token
create table dbo.t_modeling_work_resource (
    id_aux bigserial primary key,
    date_time varchar(15) not null,
    id_proc bigint not null,
    id_operation bigint not null,
    name_resource varchar(500) not null,
    unit_measure varchar(150),
    value_param double precision not null,
    mark_sum integer not null default 0,
    token bigint
);

-- modifiers of intervals: a named (marker) time-of-day curve of multipliers of durations
create table dbo.t_modifier_interval (
    id_modifier bigserial primary key,
    marker varchar(150) not null unique
);

-- the points (time of day, multiplier) of a modifier, one a time
create table dbo.t_point_modifier_interval (
    id_aux bigserial primary key,
    id_modifier bigint not null references dbo.t_modifier_interval (id_modifier) on delete cascade,
    hour integer not null,
    minute integer not null,
    second integer not null,
    value_point double precision not null,
    unique (id_modifier, hour, minute, second)
);

-- ===== Area D: block attributes =====
-- The attributes of a block (a t_bo row) by its kind: one table a kind, named as the C# names it (TATTRIB_<kind>),
-- one row a block keyed by id_bo (dropped with the block). Columns are named after the properties of the C# classes
-- (CL_ATTR_*, NORRADEX_Zalrabex). Common to most kinds: short_name_bo, kod_bo, number_operation, description.
-- The block's name (propNAME_BO of every class) is t_bo.name_bo: the attribute writers rename the block, the readers
-- take the name from there. Durations (min_time, max_time, delay_max, delay_min) are intervals: the valtavanSP_
-- procedures pass them as time (a TimeSpan under a day), the DAY_ procedures as TimeSpan ticks (bigint); both scales
-- read and write the same column.

-- operation (CL_ATTR_BO, kod_type_bo 1): norm durations, and the objects of area G that it is linked to
-- (UPDATE_TATTRIB_BO_FOR_ID_INPUT/OUTPUT/NORM/INSTRUMENT store the object's id and name as the C# passes them)
create table dbo.tattrib_bo (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    min_time interval, max_time interval,
    fk_id_input_object bigint, name_input_object varchar(500),
    fk_id_output_object bigint, name_output_object varchar(500),
    fk_id_norm_object bigint, name_norm_object varchar(500),
    fk_id_instrumment_object bigint, instrument varchar(500)
);

-- bunker, collecting orders (CL_ATTR_BUNKER): norm durations and the number of orders it collects
create table dbo.tattrib_bunker (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    min_time interval, max_time interval, number_order_collect integer
);

-- decision (CL_ATTR_IF, kod_type_bo 2 and 3): durations and the probability (percent) of the answer "yes"
create table dbo.tattrib_if (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    min_time interval, max_time interval, probability_yes integer
);

-- loop (CL_ATTR_LOOP, kod_type_bo 14 and 15): the parameter that the loop counts and its value
create table dbo.tattrib_loop (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    name_param varchar(300), value_param integer
);

-- queue condition (Cl_ATTR_IF_QUEUE, kod_type_bo 17): the role (t_post.id_post) whose queue is looked at, and its bounds
create table dbo.tattrib_if_queue (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    id_role bigint, max_value_queue integer, min_value_queue integer
);

-- zero block (CL_ATTRIB_ZERO_BLOCK): its code only
create table dbo.tattrib_zero_block (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    kod_bo varchar(10)
);

-- the kinds with the common attributes only: synchroniser (CL_ATTR_SYNC), input event (CL_ATTR_EVENT_INPUT,
-- kod_type_bo 4), timed input event (CL_ATTR_EVENT_TIME, kod_type_bo 5), sub-process block, and the input and output
-- events of a sub-process (CL_ATTR_EVENT_INPUT, kod_type_bo 11 and 12)
create table dbo.tattrib_sync (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500)
);
create table dbo.tattrib_event_input (like dbo.tattrib_sync including all);
alter table dbo.tattrib_event_input add foreign key (id_bo) references dbo.t_bo (id_bo) on delete cascade;
create table dbo.tattrib_event_time (like dbo.tattrib_sync including all);
alter table dbo.tattrib_event_time add foreign key (id_bo) references dbo.t_bo (id_bo) on delete cascade;
create table dbo.tattrib_subprocess (like dbo.tattrib_sync including all);
alter table dbo.tattrib_subprocess add foreign key (id_bo) references dbo.t_bo (id_bo) on delete cascade;
create table dbo.tattrib_event_input_subprocess (like dbo.tattrib_sync including all);
alter table dbo.tattrib_event_input_subprocess add foreign key (id_bo) references dbo.t_bo (id_bo) on delete cascade;
create table dbo.tattrib_event_out_subprocess (like dbo.tattrib_sync including all);
alter table dbo.tattrib_event_out_subprocess add foreign key (id_bo) references dbo.t_bo (id_bo) on delete cascade;

-- intermediate event (CL_ATTR_EVENT_MIDDLE): the delay of the event
create table dbo.tattrib_event_middle (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), delay_max interval, delay_min interval
);

-- output event (CL_ATTR_EVENT_OUTPUT, kod_type_bo 6): the delay with which the event is passed on
create table dbo.tattrib_event_output (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    delay_max interval, delay_min interval
);

-- timed output event (CL_ATTR_EVENT_OUT_TIME, kod_type_bo 7): type_delay 0 a fixed delay, 1 an interval; term, the
-- date and time the event is due
create table dbo.tattrib_event_out_time (
    id_bo bigint primary key references dbo.t_bo (id_bo) on delete cascade,
    short_name_bo varchar(300), kod_bo varchar(10), number_operation integer, description varchar(1500),
    type_delay integer, term timestamp, delay_max interval, delay_min interval
);

-- versions of the product (ASBM): DAY_GET_NAME_VERSION gives the name of the latest
create table dbo.t_version (
    id_version serial primary key,
    name_version varchar(50) not null,
    date_version timestamp not null default localtimestamp
);
-- the version of this database as it is installed
insert into dbo.t_version (name_version) values ('АСБМ 1.0');

-- ===== Area A: MelvaLix =====
-- The object store keeps three XML plans in dbo.t_plan under code 1: kind_plan 'CLASS' (root vclasses: classes with
-- their param elements Name/id/type), 'OBJECT' (information objects) and 'SYSTEM_OBJ' (system objects); an object plan
-- holds vobjectes with vobject (id, Name, idCl, type="obj") and paramOb (NameCl, idCl, type, Name, id, timecr) elements.
-- The values of the parameters are kept in the typed tables below, one row a parameter, by its id and its object.

create table dbo.t_param_int (
    id_param bigint primary key, date_create timestamp not null, varvalue integer, id_object bigint not null);
create table dbo.t_param_float (
    id_param bigint primary key, date_create timestamp not null, varvalue double precision, id_object bigint not null);
create table dbo.t_param_string (
    id_param bigint primary key, date_create timestamp not null, varvalue varchar(8000), id_object bigint not null);
create table dbo.t_param_datetime (
    id_param bigint primary key, date_create timestamp not null, varvalue timestamp, id_object bigint not null);
create table dbo.t_param_bit (
    id_param bigint primary key, date_create timestamp not null, varvalue boolean, id_object bigint not null);
create table dbo.t_param_text (
    id_param bigint primary key, date_create timestamp not null, varvalue text, id_object bigint not null);
-- a file (bin) or a method's body (method): the file's name in type_value, its bytes in varvalue
create table dbo.t_param_bin (
    id_param bigint primary key, date_create timestamp not null, type_value varchar(100), varvalue bytea,
    id_object bigint not null);
create table dbo.t_param_method (
    id_param bigint primary key, date_create timestamp not null, type_value varchar(100), varvalue bytea,
    id_object bigint not null);
-- a serialized list: type_value 'intList', 'strList' or 'floatList'
create table dbo.t_param_list (
    id_param bigint primary key, date_create timestamp not null, type_value varchar(50), varvalue bytea,
    id_object bigint not null);

-- row-table parameters: many rows a parameter, in the order they were written
create table dbo.t_param_hbstr (
    id_row bigserial primary key, id_param bigint not null, date_create timestamp not null,
    value_1 varchar(100), value_2 varchar(100), id_object bigint not null);
create table dbo.t_param_hbint (
    id_row bigserial primary key, id_param bigint not null, date_create timestamp not null,
    value_1 bigint, value_2 bigint, id_object bigint not null);
-- a table keyed by value_1 (valtavanSP_WriteParamRow_HT keeps the key unique)
create table dbo.t_param_ht (
    id_row bigserial primary key, id_param bigint not null, date_create timestamp not null,
    value_1 bigint not null, value_2 varchar(200), id_object bigint not null);
create index on dbo.t_param_hbstr (id_param);
create index on dbo.t_param_hbint (id_param);
create index on dbo.t_param_ht (id_param, value_1);

-- data types of parameters (valtavanSP_ListType); kod_type is the code that valtavanSP_Del_Param takes
create table dbo.t_type_param (
    kod_type bigint primary key,
    name_type varchar(50) not null unique
);
insert into dbo.t_type_param (kod_type, name_type) values
    (1, 'int'), (2, 'float'), (3, 'string'), (4, 'bit'), (5, 'text'), (6, 'bin'), (7, 'datetime'), (8, 'method'),
    (9, 'intList'), (10, 'strList'), (11, 'floatList'), (12, 'hbstr'), (13, 'hbint'), (14, 'ht');

-- statuses of users (t_user.id_user_status); an administrator may log in to the administration (valtavanSPLoginAdmin)
create table dbo.t_user_status (
    id_user_status integer primary key,
    name_status varchar(50) not null,
    is_admin boolean not null default false
);
insert into dbo.t_user_status (id_user_status, name_status, is_admin) values
    (1, 'Администратор', true), (2, 'Пользователь', false), (3, 'Доступ закрыт', false);

-- handbooks: flat id/name lists of the information objects and of the system objects, rebuilt from the plans
create table dbo.t_hb_inform_object (id_object bigint primary key, name_object varchar(500) not null);
create table dbo.t_hb_system_object (id_object bigint primary key, name_object varchar(500) not null);

-- links: application - functional subsystem (ФП), user - database, work - functional subsystem
create table dbo.t_app_fp (id_app bigint not null, id_fp bigint not null, primary key (id_app, id_fp));
create table dbo.t_user_bd (id_user bigint not null, id_bd bigint not null, primary key (id_user, id_bd));
create table dbo.t_work_fp (id_work bigint not null, id_fp bigint not null, primary key (id_work, id_fp));

-- the queue of sounds that the sound server plays (valtavanSP_WriteQueueSound), to the address and port named
create table dbo.t_queue_sound (
    id_queue bigserial primary key,
    number_sound integer not null,
    port integer,
    ip_address varchar(20),
    date_queue timestamp not null default localtimestamp
);

-- ===== Area B: organisation, users and sessions =====

-- states of a post (an employee's status, t_employee.fk_id_status): Cl_Roll_State lists them
create table dbo.t_state (
    id_state bigint primary key,
    name_state varchar(250) not null
);

-- users in the system now (GaldaZa logins), with the time of their last sign of life
create table dbo.t_online_user (
    id_current_user bigint generated by default as identity primary key,
    id_user bigint not null unique,
    date_login timestamp not null default localtimestamp,
    date_last timestamp not null default localtimestamp
);

-- a user's session: the current process and the current role (post)
create table dbo.t_user_current (
    id_user bigint primary key,
    cur_proc bigint not null default 0,
    cur_role bigint not null default 0
);

-- units that a user selected (TSELECT) and the processes of the selection (TSELECT_PROC)
create table dbo.t_select_unit (
    id_user bigint not null,
    id_unit bigint not null,
    primary key (id_user, id_unit)
);
create table dbo.t_select_proc (
    id_user bigint not null,
    id_proc bigint not null,
    primary key (id_user, id_proc)
);

-- operations of a process received in an exchange with the diagram editor (TOPERATION_RECEIVE)
create table dbo.t_operation_receive (
    id_bo bigint not null,
    fk_id_bp bigint not null,
    primary key (id_bo, fk_id_bp)
);

-- report tables: units with their posts and the posts' processes; the posts under a unit
create table dbo.t_relate_unit_post_proc (
    id_unit bigint not null,
    id_post bigint not null,
    id_proc bigint not null,
    primary key (id_unit, id_post, id_proc)
);
create table dbo.t_relate_sub_post (
    id_post bigint primary key
);

-- elements of an imported root class with their fathers (TRELATE_CLASS_ID), and its table type
create type dbo.relateclasstype as (id bigint, id_f bigint);
create table dbo.t_relate_class (
    id bigint primary key,
    id_f bigint not null
);

-- settings of the user interface: one row
create table dbo.t_setting (
    id_setting integer primary key default 1 check (id_setting = 1),
    font_size integer not null
);

-- head of a modelling run (WriteBD.INSERT_MODELING_HEAD); the run's key is DATE_TIME "yyyyMMdd_HHmmss".
-- sign_unit_time: unit of the run's time, 1 seconds, 2 minutes (0 hours)
create table dbo.t_modeling_head (
    id_modeling bigint generated by default as identity primary key,
    date_time varchar(15) not null unique,
    number_event integer,
    period integer,
    string_event varchar(1000),
    plan_process_model xml,
    type_stream integer,
    plan_center xml,
    sign_unit_time integer,
    id_start_event_total_process bigint,
    mark_run integer,
    date_create timestamp not null default localtimestamp
);

-- ===== Area C: processes, blocks and connections =====

-- the program's journal (WriteBD.INSERT_JOURNAL): one record a line
create table dbo.t_journal (
    id_record bigserial primary key,
    date_record timestamp not null default localtimestamp,
    record varchar(1500)
);

-- firms (ReadBD.ReadRollFirmForCombobox)
create table dbo.t_firm (
    id_firm integer primary key,
    name_firm varchar(500) not null
);

-- ===== Area F: sub-processes =====
-- A sub-process is a named catalogue entry; its procedures are t_bp rows with fk_id_sub_process, their blocks and
-- connections t_bo / t_connect rows (area C). A procedure that calls a sub-process has an entry event (kind 11) named
-- "<sub-process name><->event" and exit events (kind 12) named "<finish event of the sub-process><->event".

-- the catalogue of sub-processes (valtavanSP_INSERT_SUBPROCESS); a name names one sub-process
create table dbo.t_subprocess (
    id_sub_process bigint primary key,
    name_sub_process varchar(500) not null unique,
    date_create timestamp not null default localtimestamp
);

-- the start (type_bo 4) and finish (type_bo 6) events of a sub-process, registered from its layered plan
-- (Cl_SUBPROCESS_DOP.CREATE_START_FIN_EVENT): the event block of one of its procedures with its name, in their order
create table dbo.t_subprocess_event (
    id_aux bigserial primary key,
    id_sub_process bigint not null references dbo.t_subprocess (id_sub_process) on delete cascade,
    id_bo bigint not null,
    type_bo integer not null check (type_bo in (4, 6)),
    name_bo varchar(300) not null,
    unique (id_sub_process, id_bo)
);

-- the work list of the processes of a run with their codes (TableListProcRun): InsertProcRun writes it from the
-- table-valued parameter dbo.ProcRunType
create table dbo.t_list_proc_run (
    id_aux bigserial primary key,
    id_proc bigint not null,
    h_kod integer
);

-- ===== Area H: simulation =====
-- A modelling run (CL_NEW_MODELING_RUN.ModelingRun, Cl_MODEL_WITH_SUBPROCESS.RunModelSite) is keyed by its head's
-- DATE_TIME ("yyyyMMdd_HHmmss", t_modeling_head above); its rows below belong to the head and go with it
-- (valtavanSP_DELETE_SELECTED_RUN_MODELING). Times are whole units of the run's scale (t_modeling_head.sign_unit_time,
-- 1 seconds), counted from the run's start (0); a token (H_KOD) is one arrival of the start event, numbered 1, 2, ...
-- in the order of arrival.

-- the centres of a run (WriteBD.INSERT_MODELING_POST_FOR_RUN): each post (role) whose processes the run's plan holds,
-- once, with the number of its workplaces (the post's vacancies when the run started)
create table dbo.t_modeling_post (
    id_aux bigserial primary key,
    date_time varchar(15) not null references dbo.t_modeling_head (date_time) on delete cascade,
    fk_id_post bigint not null,           -- the post (t_post.id_post), the centre's role (ID_ROLE of the other tables)
    short_name_post varchar(500),         -- the post's name as the run wrote it
    number_vacancy integer not null,      -- workplaces (resources) of the centre: ITEM_RES runs 0 .. number_vacancy-1
    unique (date_time, fk_id_post)
);

-- the run's trace (WriteBD.INSERT_MODELING_DATA): one row a step of a token at a centre, in the order the simulator
-- took the steps (id_aux; the simulator takes its events in the order of their time).
-- kind_event, what happened at int_time:
--   '4' / '5'   the token's input event reached the process id_proc (id_event the start event of the process)
--   '11'        a sub-process block was reached (the sub-process starts at the same time)
--   '50'        the token was put into the queue of the centre id_role (every workplace busy)
--   '-5'        the token took a free workplace at once: the work starts (item_res -1 here; the workplace is on the
--               'Perfom' row that follows)
--   '-6'        the token was taken from the queue by the workplace item_res just freed: the work starts
--   'Perfom'    the work done for the token: int_time is a DURATION (the time of the procedure's blocks without the
--               delay of its end event); id_event, name_event the end event reached (h_kod 55555: a bunker's work)
--   '60'        the event name_event was served: a procedure's input event (written with the work's start, int_time
--               the start, item_res -1), a bunker's output event (int_time the release)
--   '6'         the token's end event id_event of the process happened (int_time the finish, item_res its workplace)
--   '-4'        the workplace item_res of the centre was freed (name_event 'Free_Center', h_kod 0; id_event 0, or
--               negative after a bunker's work)
--   '70' / '72' the token entered a bunker (collecting orders) / left it with the full batch
--   '73'        a token of the batch goes on into the process after the bunker
-- item_res: the workplace (0-based), -1 none yet, -999 none (a bunker, a synchroniser)
create table dbo.t_modeling_data (
    id_aux bigserial primary key,
    date_time varchar(15) not null references dbo.t_modeling_head (date_time) on delete cascade,
    id_role bigint,                       -- the centre (post) of the step
    name_role varchar(500),
    item_res integer,
    name_proc varchar(1000),
    id_proc bigint,                       -- the process (t_bp.id_bp)
    name_event varchar(1000),
    id_event bigint,                      -- the event's block (t_bo.id_bo); 0 or negative for the simulator's own marks
    h_kod integer,                        -- the token
    int_time integer,                     -- the time of the step (a duration for 'Perfom')
    kind_event varchar(20)                -- what happened (above)
);
create index on dbo.t_modeling_data (date_time, h_kod);

-- the time line of the centres (WriteBD.INSERT_MODELING_TIME_LINE): the state of a centre after each change, in the
-- order written (id_aux): its busy workplaces and the length of its queue, with the queue itself
create table dbo.t_modeling_time_line (
    id_aux bigserial primary key,
    date_time varchar(15) not null references dbo.t_modeling_head (date_time) on delete cascade,
    time_point integer not null,          -- when (the run's time)
    id_role bigint not null,              -- the centre (post)
    busy_res integer not null,            -- busy workplaces from then on
    event_tail integer not null,          -- tokens waiting in the centre's queue from then on
    xml_queue xml                         -- the queue (Cl_SerializeQueue: ArrayOfEvent_from_queue_serialized with
                                          -- Id_Proc, NameEvent, Id_Event, token, time_event (when queued), priority_proc)
);
create index on dbo.t_modeling_time_line (date_time, id_role, time_point);

-- the counters of the parameter (loop) blocks of a run (Cl_RUN_TIME_PROC, AGSP_*): passes left of a block
-- (tattrib_loop.value_param at the first pass) for a run and a process; AGSP_DROP_PARAM starts the count again
create table dbo.t_modeling_param_operation (
    date_time varchar(15) not null,
    id_proc bigint not null,
    id_bo bigint not null,
    value_param integer not null,
    primary key (date_time, id_proc, id_bo)
);
