# Starts what the tests and the example need when it is not running: an X display for the
# controls' cursors (Xvfb) and MariaDB in sql_mode MSSQL with the database and user of the tests.
# stop_started stops, by process id, what was started here. Sourced by run-tests.sh and example/start.sh.

STARTED_PIDS=""

stop_started() {
  for pid in $STARTED_PIDS; do
    kill "$pid" 2>/dev/null
    wait "$pid" 2>/dev/null
  done
  STARTED_PIDS=""
}

start_xvfb() {
  export DISPLAY="${DISPLAY:-:99}"
  local screen="${DISPLAY#*:}"
  local socket="/tmp/.X11-unix/X${screen%%.*}"
  if [ ! -S "$socket" ]; then
    Xvfb "$DISPLAY" -nolisten tcp >/dev/null 2>&1 &
    STARTED_PIDS="$STARTED_PIDS $!"
    for _ in $(seq 100); do [ -S "$socket" ] && break; sleep 0.1; done
  fi
}

start_mariadb() {
  if ! mariadb-admin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql /run/mysqld
    mariadbd --user=mysql --bind-address=127.0.0.1 >/tmp/framework-mariadb.log 2>&1 &
    STARTED_PIDS="$STARTED_PIDS $!"
    for _ in $(seq 150); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 0.2; done
  fi
  mariadb <<'SQL'
SET GLOBAL sql_mode = 'MSSQL';
CREATE DATABASE IF NOT EXISTS framework;
CREATE USER IF NOT EXISTS 'framework'@'%' IDENTIFIED BY 'framework';
GRANT ALL ON framework.* TO 'framework'@'%';
SQL
}
