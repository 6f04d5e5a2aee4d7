#!/usr/bin/env bash
# Starts PostgreSQL, loads db/ afresh into the database "enterprise", starts the SQL Server stand-in
# (stubs/SqlServerStandIn) in the background and prints the connection string that the libraries take.
# Settings: STANDIN_PORT (default 14330), ENTERPRISE_DB (the database's name, default enterprise), PGPORT (default 5432).
set -euo pipefail
cd "$(dirname "$0")"
PORT=${STANDIN_PORT:-14330}
export PGHOST=127.0.0.1 PGPORT=${PGPORT:-5432}
DB=${ENTERPRISE_DB:-enterprise}; ROLE=enterprise; PASSWORD=enterprise
as_postgres() { if [ "$(id -u)" -eq 0 ]; then su postgres -c "$1"; else sudo -u postgres sh -c "$1"; fi; }
SUDO=""; [ "$(id -u)" -ne 0 ] && SUDO=sudo

# PostgreSQL 15 (Debian's cluster "15 main")
$SUDO pg_ctlcluster 15 main start >/dev/null 2>&1 || true
for i in $(seq 30); do pg_isready -q && break; sleep 1; done

# the stand-in of an earlier start holds connections to the database: stop it first
PIDFILE=stubs/SqlServerStandIn/bin/standin.pid; LOG=stubs/SqlServerStandIn/bin/standin.log
if [ -f "$PIDFILE" ]; then kill "$(cat "$PIDFILE")" 2>/dev/null || true; rm -f "$PIDFILE"; fi

as_postgres "psql -q -v ON_ERROR_STOP=1 -h /var/run/postgresql -d postgres" >/dev/null <<SQL
do \$\$ begin
  if not exists (select from pg_roles where rolname = '$ROLE') then create role $ROLE login password '$PASSWORD'; end if;
end \$\$;
drop database if exists $DB with (force);
create database $DB owner $ROLE encoding 'UTF8' template template0;
SQL
for f in db/*.sql; do
    PGPASSWORD=$PASSWORD psql -q -v ON_ERROR_STOP=1 -U $ROLE -d $DB -f "$f" >/dev/null
done

# the stand-in for SQL Server (TDS on 127.0.0.1:$PORT), handing every call on to PostgreSQL
dotnet build stubs/SqlServerStandIn -c Release -o stubs/SqlServerStandIn/bin/out -v q -nologo >/dev/null
STANDIN_PORT=$PORT nohup dotnet stubs/SqlServerStandIn/bin/out/SqlServerStandIn.dll \
    > "$LOG" 2>&1 &
echo $! > "$PIDFILE"
for i in $(seq 60); do grep -q listening "$LOG" && break; sleep 0.5; done
if ! kill -0 "$(cat "$PIDFILE")" 2>/dev/null || ! grep -q listening "$LOG"; then
    cat "$LOG" >&2; echo "the stand-in did not start" >&2; exit 1
fi

echo "Data Source=127.0.0.1,$PORT;Initial Catalog=$DB;User ID=$ROLE;Password=$PASSWORD;Encrypt=False"
