#!/usr/bin/env bash
# Installs what the build, the tests and the programs need (Debian packages) and starts PostgreSQL
# on 127.0.0.1:5432 with the role minevan/minevan (CREATEDB). Safe to run again.
set -e
need=""
command -v mono >/dev/null 2>&1 || need="$need mono-complete"
command -v xvfb-run >/dev/null 2>&1 || need="$need xvfb xauth"
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || need="$need postgresql"
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi
PGBIN=$(dirname "$(ls /usr/lib/postgresql/*/bin/initdb | sort -V | tail -n 1)")
PGDATA=${MINEVAN_PGDATA:-/tmp/minevan-pg}
if ! "$PGBIN/pg_isready" -q -h 127.0.0.1 -p 5432; then
  if [ ! -f "$PGDATA/PG_VERSION" ]; then
    mkdir -p "$PGDATA" && chown postgres "$PGDATA"
    su postgres -c "$PGBIN/initdb -A trust -D $PGDATA" >/dev/null
  fi
  su postgres -c "$PGBIN/pg_ctl -D $PGDATA -o '-k /tmp -p 5432 -c listen_addresses=127.0.0.1' -l $PGDATA/log -w start" >/dev/null
fi
psql -h 127.0.0.1 -U postgres -tAc "SELECT 1 FROM pg_roles WHERE rolname='minevan'" | grep -q 1 ||
  psql -h 127.0.0.1 -U postgres -qc "CREATE ROLE minevan LOGIN CREATEDB PASSWORD 'minevan'"
