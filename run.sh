#!/usr/bin/env bash
# The project's two commands:
#   ./run.sh test     installs what is missing, builds everything, starts PostgreSQL (and the mail
#                     server), loads the database and runs the tests under Mono
#   ./run.sh example  the same set-up, then starts the example host (examples/WorkflowHost)
set -eo pipefail
cd "$(dirname "$0")"
ROOT="$(pwd)"
export MONO_IOMAP=all
PGBIN=/usr/lib/postgresql/15/bin
# The database port is the one the settings file's WorkflowDB connection string names.
PGPORT=$(sed -n 's/.*Data Source=[^:]*:\([0-9]*\)\/.*/\1/p' config/MiberaWorkflow.config | head -1)
PGDATA=/tmp/mibera-pg-$PGPORT
# The mail server listens on the settings' SMTPPort and delivers each mail as a file into this Maildir.
SMTPPORT=$(sed -n 's/.*<SMTPPort>\([0-9]*\)<.*/\1/p' config/MiberaWorkflow.config | head -1)
MAILDIR=/tmp/mibera-mail-$SMTPPORT

install() {
  local need=()
  command -v mono >/dev/null || need+=(mono-complete)
  command -v xvfb-run >/dev/null && command -v xauth >/dev/null || need+=(xvfb xauth)
  [ -x "$PGBIN/initdb" ] && id postgres >/dev/null 2>&1 || need+=(postgresql)
  /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || need+=(python3-aiosmtpd)
  if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
  fi
}

build() {
  dotnet build MIBERA.sln -nologo -v q -clp:ErrorsOnly
}

start_db() {
  stop_db
  rm -rf "$PGDATA"; mkdir -p "$PGDATA"; chown postgres "$PGDATA"
  su postgres -c "$PGBIN/initdb -A trust -U postgres -D $PGDATA" >/dev/null
  su postgres -c "$PGBIN/pg_ctl -D $PGDATA -o '-p $PGPORT -k /tmp -c listen_addresses=127.0.0.1' -l $PGDATA/log -w start" >/dev/null
  local psql="psql -h 127.0.0.1 -p $PGPORT -U postgres -q -v ON_ERROR_STOP=1"
  $psql -c "CREATE ROLE wfl LOGIN SUPERUSER PASSWORD 'wfl'" -c "CREATE DATABASE mibera OWNER wfl"
  for f in stubs/Oracle/*.sql db/*.sql "$@"; do
    if [ -f "$f" ]; then PGPASSWORD=wfl psql -h 127.0.0.1 -p $PGPORT -U wfl -d mibera -q -v ON_ERROR_STOP=1 -f "$f" >/dev/null; fi
  done
}

stop_db() {
  if [ -f "$PGDATA/postmaster.pid" ]; then su postgres -c "$PGBIN/pg_ctl -D $PGDATA -m fast -w stop" >/dev/null || true; fi
}

start_mail() {
  rm -rf "$MAILDIR"
  /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$SMTPPORT -c aiosmtpd.handlers.Mailbox "$MAILDIR" &
  MAILPID=$!
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$SMTPPORT) 2>/dev/null && return; sleep 0.2; done
  echo "mail server did not start on port $SMTPPORT"; exit 1
}

stop_mail() {
  if [ -n "$MAILPID" ]; then kill $MAILPID 2>/dev/null || true; wait $MAILPID 2>/dev/null || true; fi
}

case "$1" in
  test)
    install; build; start_db
    trap 'stop_mail; stop_db' EXIT
    start_mail
    mkdir -p var
    xvfb-run -a mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe \
      tests/bin/Debug/net48/MIBERA.Tests.dll -parallel none | tee var/test-output.txt
    ;;
  example)
    install; build; start_db examples/WorkflowHost/sample.sql
    trap stop_db EXIT
    mkdir -p var
    cd examples/WorkflowHost/bin/Debug/net48
    xvfb-run -a mono WorkflowHost.exe
    ;;
  *) echo "usage: $0 test|example"; exit 2 ;;
esac
