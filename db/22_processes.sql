-- Business processes (tBP), their blocks (tBO) and the connections between the blocks (tCONNECT).

-- WriteBD.INSERT_BP: a new process of a post. RETURN_COD 0 written, 1 the process is there already.
create function dbo.valtavansp_insert_bp(
    parid_bp bigint, parname_bp varchar, parfull_name_bp varchar, parpriority integer, pardate_create timestamp,
    pardescription varchar, parfk_id_post bigint, partype_bp integer, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_bp where id_bp = parid_bp) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_bp (id_bp, name_bp, full_name_bp, priority, date_create, description, fk_id_post, type_bp)
    values (parid_bp, parname_bp, parfull_name_bp, coalesce(parpriority, 0), pardate_create, pardescription,
            parfk_id_post, coalesce(partype_bp, 0));
    parreturn_cod := 0;
end $$;

-- WriteBD.INSERT_BO: a new block of a process. RETURN_COD 0 written, 1 the block is there already, 4 no such process.
create function dbo.valtavansp_insert_bo(
    parid_bo bigint, parfk_id_bp bigint, parname_bo varchar, parkod_type_bo integer, parpos_left integer,
    parpos_top integer, parsygn_y integer, pardate_create timestamp, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_bo where id_bo = parid_bo) then
        parreturn_cod := 1;
    elsif not exists (select 1 from dbo.t_bp where id_bp = parfk_id_bp) then
        parreturn_cod := 4;
    else
        insert into dbo.t_bo (id_bo, fk_id_bp, name_bo, kod_type_bo, pos_left, pos_top, sygn_y, date_create)
        values (parid_bo, parfk_id_bp, parname_bo, parkod_type_bo, parpos_left, parpos_top, coalesce(parsygn_y, 0),
                pardate_create);
        parreturn_cod := 0;
    end if;
end $$;

-- WriteBD.INSERT_CONNECT: an arrow between two blocks of a process.
-- RETURN_COD 0 written, 1 the connection is there already.
create function dbo.valtavansp_insert_connect(
    parid_connect bigint, parfk_id_bp bigint, partype_connect integer, parid_start_bo bigint, parid_fin_bo bigint,
    partag_y_n integer, pardata_figures varchar, out parreturn_cod integer)
language plpgsql as $$
begin
    if exists (select 1 from dbo.t_connect where id_connect = parid_connect) then
        parreturn_cod := 1;
        return;
    end if;
    insert into dbo.t_connect (id_connect, fk_id_bp, type_connect, id_start_bo, id_fin_bo, tag_y_n, data_figures)
    values (parid_connect, parfk_id_bp, partype_connect, parid_start_bo, parid_fin_bo, partag_y_n, pardata_figures);
    parreturn_cod := 0;
end $$;
