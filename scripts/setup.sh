#!/usr/bin/env bash
# Installs what the build, the tests and the programs need (Debian packages) and starts PostgreSQL
# on 127.0.0.1:5432 with the role minevan/minevan (CREATEDB) and MariaDB on 127.0.0.1:3306 with the user
# minevan/minevan (all rights, so it may create databases). Safe to run again.
set -e
need=""
command -v mono >/dev/null 2>&1 || need="$need mono-complete"
command -v xvfb-run >/dev/null 2>&1 || need="$need xvfb xauth"
ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || need="$need postgresql"
command -v mariadbd >/dev/null 2>&1 || need="$need mariadb-server"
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
# MariaDB (the server's DBVendor=MYSQL), without the system's config files and service scripts.
MYDATA=${MINEVAN_MYDATA:-/tmp/minevan-mysql}
MYSOCK=/tmp/minevan-mysql.sock
if ! mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 ping >/dev/null 2>&1; then
  if [ ! -d "$MYDATA/mysql" ]; then
    mkdir -p "$MYDATA" && chown mysql:mysql "$MYDATA"
    mariadb-install-db --no-defaults --user=mysql --datadir="$MYDATA" >/dev/null
  fi
  setsid mariadbd --no-defaults --user=mysql --datadir="$MYDATA" --socket=$MYSOCK --port=3306 \
    --bind-address=127.0.0.1 --pid-file="$MYDATA/mariadb.pid" --log-error="$MYDATA/error.log" \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci </dev/null >/dev/null 2>&1 &
  for i in $(seq 60); do
    mariadb-admin --protocol=tcp -h 127.0.0.1 -P 3306 ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb --socket=$MYSOCK -u root -e "CREATE USER IF NOT EXISTS 'minevan'@'127.0.0.1' IDENTIFIED BY 'minevan';
  CREATE USER IF NOT EXISTS 'minevan'@'localhost' IDENTIFIED BY 'minevan';
  GRANT ALL PRIVILEGES ON *.* TO 'minevan'@'127.0.0.1'; GRANT ALL PRIVILEGES ON *.* TO 'minevan'@'localhost';"
