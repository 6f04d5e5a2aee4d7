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

-- ===== Area C: processes, blocks and connections =====

-- the program's journal (WriteBD.INSERT_JOURNAL): one record a line
create table dbo.t_journal (
    id_record bigserial primary key,
    date_record timestamp not null default localtimestamp,
    record varchar(1500)
);

-- states of posts (tState: WriteBD.INSERT_STATE / UPDATE_STATE / DELETE_STATE, Cl_Roll_State reads them)
create table dbo.t_state (
    id_state bigint primary key,
    name_state varchar(250) not null
);

-- firms (ReadBD.ReadRollFirmForCombobox)
create table dbo.t_firm (
    id_firm integer primary key,
    name_firm varchar(500) not null
);
