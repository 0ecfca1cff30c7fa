#!/usr/bin/env bash
# Runs the back end on this machine: PostgreSQL, the WCF host (fastcgi-mono-server4 behind nginx) and the stand-ins in stubs/.
#   ./run.sh start   installs what is missing, builds, creates the database when it is absent, starts, prints the base URL
#   ./run.sh stop    stops what start started
#   ./run.sh test    builds, starts from a fresh database, runs the tests, stops
set -eu
cd "$(dirname "$0")"
ROOT=$(pwd)

# Ports and addresses: the one place they are set (src/Web.config holds the same database settings).
HTTP_PORT=8080
FASTCGI_PORT=9000
STUBS_PORT=8091  # the stand-ins in stubs/; src/Web.config's DokkaUrl points at it
# the stand-ins also answer SOAP on STUBS_PORT+1 (8092): src/Web.config's client endpoint for the inventory bus points at it
DB_PORT=5432
DB_NAME=lanlanix
DB_USER=lanlanix
DB_PASSWORD=lanlanix
BASE_URL="http://127.0.0.1:$HTTP_PORT"
RUN=/tmp/lanlanix-run
# Each WCF service (and the stand-ins' SOAP bus) keeps a pool thread waiting for requests. Mono's pool starts with one thread
# per CPU, so calls out to the stand-ins waited seconds for a thread, and some failed; start with more.
export MONO_THREADS_PER_CPU=16

pgsql() { su postgres -c "psql -p $DB_PORT -v ON_ERROR_STOP=1 -qtA $*"; }

install() {
  local need=""
  command -v mono >/dev/null || need="$need mono-complete"
  command -v fastcgi-mono-server4 >/dev/null || need="$need mono-fastcgi-server4"
  command -v nginx >/dev/null || need="$need nginx-light"
  command -v pg_ctlcluster >/dev/null && [ -n "$(pg_lsclusters -h 2>/dev/null)" ] || need="$need postgresql"
  if [ -n "$need" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
  fi
}

build() {
  dotnet build src/WcfLanlanixCart.csproj -nologo -v q
  dotnet build stubs/Stubs.csproj -nologo -v q
}

start_db() {
  mkdir -p "$RUN"
  local cluster
  cluster=$(pg_lsclusters -h | awk '{print $1" "$2" "$4; exit}')
  set -- $cluster
  if [ "$3" != online ]; then
    pg_ctlcluster "$1" "$2" start
    touch "$RUN/pg.started"
    echo "$1 $2" > "$RUN/pg.cluster"
  fi
  for i in $(seq 30); do pgsql "-c 'select 1'" >/dev/null 2>&1 && break; sleep 1; done
  [ -n "$(pgsql "-c \"select 1 from pg_roles where rolname='$DB_USER'\"")" ] \
    || pgsql "-c \"create role $DB_USER login password '$DB_PASSWORD'\""
  if [ -z "$(pgsql "-c \"select 1 from pg_database where datname='$DB_NAME'\"")" ]; then
    pgsql "-c 'create database $DB_NAME owner $DB_USER'"
    touch "$RUN/db.new"
  fi
}

start_stubs() {
  mkdir -p "$RUN"
  setsid mono stubs/bin/Debug/net48/Stubs.exe $STUBS_PORT > "$RUN/stubs.log" 2>&1 < /dev/null &
  echo $! > "$RUN/stubs.pid"
  local up=no
  for i in $(seq 20); do
    curl -s -o /dev/null "http://127.0.0.1:$STUBS_PORT/dokka/combos?sku=x&shop=x&cart=x" \
      && curl -s -o /dev/null "http://127.0.0.1:$((STUBS_PORT+1))/inventario?wsdl" && { up=yes; break; }
    sleep 1
  done
  [ "$up" = yes ] || { echo "the stand-ins did not answer; see $RUN/stubs.log" >&2; exit 1; }
}

start_host() {
  sed -e "s|@RUN@|$RUN|g" -e "s|@ROOT@|$ROOT|g" -e "s|@HTTP_PORT@|$HTTP_PORT|g" -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" \
    host/nginx.conf > "$RUN/nginx.conf"
  setsid fastcgi-mono-server4 /applications=/:"$ROOT/src/" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
    > "$RUN/host.log" 2>&1 < /dev/null &
  echo $! > "$RUN/host.pid"
  nginx -c "$RUN/nginx.conf"
  # The first request compiles the application and creates the schema from the model.
  local code=000
  for i in $(seq 120); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "$BASE_URL/Setting.svc/GetActiveProvinces/" || true)
    [ "$code" = 200 ] && break
    sleep 1
  done
  [ "$code" = 200 ] || { echo "the host did not answer; see $RUN/host.log" >&2; exit 1; }
  if [ -f "$RUN/db.new" ]; then
    PGPASSWORD=$DB_PASSWORD psql -h 127.0.0.1 -p $DB_PORT -U $DB_USER -d $DB_NAME -v ON_ERROR_STOP=1 -q -o /dev/null -f db/seed.sql
    rm -f "$RUN/db.new"
  fi
}

start() {
  install
  build
  start_db
  start_stubs
  start_host
  echo "Lanlanix cart services: $BASE_URL (e.g. $BASE_URL/Setting.svc/GetActiveProvinces/)"
}

stop() {
  [ -f "$RUN/nginx.conf" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
  [ -f "$RUN/host.pid" ] && kill -- -"$(cat "$RUN/host.pid")" 2>/dev/null || true
  rm -f "$RUN/host.pid"
  [ -f "$RUN/stubs.pid" ] && kill -- -"$(cat "$RUN/stubs.pid")" 2>/dev/null || true
  rm -f "$RUN/stubs.pid"
  if [ -f "$RUN/pg.started" ]; then
    pg_ctlcluster $(cat "$RUN/pg.cluster") stop || true
    rm -f "$RUN/pg.started"
  fi
}

case "${1:-}" in
  start) start ;;
  stop) stop ;;
  test)
    install
    build
    stop
    start_db
    pgsql "-c 'drop database if exists $DB_NAME with (force)'"
    start_db
    start_stubs
    start_host
    status=0
    LANLANIX_BASE_URL=$BASE_URL dotnet test tests/Lanlanix.Tests.csproj -nologo || status=$?
    stop
    exit $status ;;
  *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
