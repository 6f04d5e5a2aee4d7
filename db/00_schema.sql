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
