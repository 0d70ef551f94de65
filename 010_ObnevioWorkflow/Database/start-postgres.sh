#!/usr/bin/env bash
# Starts a local PostgreSQL cluster for the workflow database on 127.0.0.1:5439 (Debian's postgresql
# package), creates the role and database the server's default connection string names, and loads
# the schema into a new database (anew when the schema changed). Usage: bash start-postgres.sh [data-folder]
set -eu
here=$(cd "$(dirname "$0")" && pwd)
data=${1:-/tmp/obnevio-pg}
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)
as_pg() { if [ "$(id -un)" = postgres ]; then "$@"; elif [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
if [ ! -f "$data/PG_VERSION" ]; then
  mkdir -p "$data"; [ "$(id -u)" = 0 ] && chown postgres "$data"
  as_pg "$bin/initdb" -D "$data" -A trust -U postgres >/dev/null
fi
if ! as_pg "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1; then
  as_pg "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w -o "-c listen_addresses=127.0.0.1 -p 5439 -k /tmp" start >/dev/null
fi
psql=(psql -h 127.0.0.1 -p 5439 -U postgres -q -v ON_ERROR_STOP=1)
"${psql[@]}" -tc "select 1 from pg_roles where rolname = 'obnevio'" | grep -q 1 || "${psql[@]}" -c "create role obnevio login"
# The database keeps the checksum of the schema it was made from: one made from an earlier schema is made anew.
schema="schema $(sha256sum "$here/ObnevioWorkflow.sql" | cut -d' ' -f1)"
made=$("${psql[@]}" -At -c "select coalesce(shobj_description(oid, 'pg_database'), '') from pg_database where datname = 'obnevio_workflow'")
if [ "$made" != "$schema" ]; then
  [ -n "$("${psql[@]}" -At -c "select 1 from pg_database where datname = 'obnevio_workflow'")" ] && "${psql[@]}" -c "drop database obnevio_workflow"
  "${psql[@]}" -c "create database obnevio_workflow owner obnevio"
  psql -h 127.0.0.1 -p 5439 -U obnevio -d obnevio_workflow -q -v ON_ERROR_STOP=1 -f "$here/ObnevioWorkflow.sql"
  "${psql[@]}" -c "comment on database obnevio_workflow is '$schema'"
fi
echo "PostgreSQL on 127.0.0.1:5439, database obnevio_workflow"
