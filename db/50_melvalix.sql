-- MelvaLix: users and their logins.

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
