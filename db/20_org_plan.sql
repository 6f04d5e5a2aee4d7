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
