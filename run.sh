#!/usr/bin/env bash
# The site's start, stop and test.
#   bash run.sh start  installs what is missing, starts PostgreSQL (own data in .run/), loads
#                      db/schema.sql and db/seed.sql anew, builds, and serves the site with
#                      fastcgi-mono-server4 behind nginx on 127.0.0.1:8080
#   bash run.sh test   start, then the tests in tests/ against the started site, then stop
#   bash run.sh stop
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
run="$root/.run"
pg_port=5440
fcgi_port=9070
web_port=8080
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

# PostgreSQL runs as the postgres user when started as root; where that user cannot reach this
# checkout, its data goes to a folder that it can.
data_dir() {
    pgdata="$run/pgdata"
    if [ "$(id -u)" = 0 ] && id postgres >/dev/null 2>&1 && ! runuser -u postgres -- test -x "$root"; then
        pgdata=/var/tmp/trlbudget-pgdata
    fi
}

as_postgres() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

install_missing() {
    local missing=()
    command -v mono >/dev/null || missing+=(mono-devel)
    command -v fastcgi-mono-server4 >/dev/null || missing+=(mono-fastcgi-server4)
    command -v nginx >/dev/null || [ -x /usr/sbin/nginx ] || missing+=(nginx-light)
    ls /usr/lib/postgresql/*/bin/initdb >/dev/null 2>&1 || missing+=(postgresql)
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
    fi
}

stop() {
    for name in nginx fastcgi; do
        if [ -f "$run/$name.pid" ]; then
            kill "$(cat "$run/$name.pid")" 2>/dev/null || true
            rm -f "$run/$name.pid"
        fi
    done
    local pgbin
    pgbin=$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1)
    data_dir
    if [ -f "$pgdata/postmaster.pid" ]; then
        as_postgres "$pgbin/pg_ctl" -D "$pgdata" -m fast stop >/dev/null || true
    fi
}

start_database() {
    local pgbin defyear
    pgbin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
    mkdir -p "$run"
    data_dir
    if [ ! -f "$pgdata/PG_VERSION" ]; then
        mkdir -p "$pgdata"
        [ "$(id -u)" = 0 ] && chown postgres: "$pgdata"
        as_postgres "$pgbin/initdb" -D "$pgdata" -U postgres --auth=trust -E UTF8 --locale=C.UTF-8 >/dev/null
    fi
    as_postgres "$pgbin/pg_ctl" -D "$pgdata" -l "$pgdata/server.log" -w \
        -o "-p $pg_port -c listen_addresses=127.0.0.1 -k /tmp -c max_prepared_transactions=10" start >/dev/null
    defyear=$(grep -o 'key="DefYear" value="[0-9]*"' Web.config | grep -o '[0-9]*"$' | tr -d '"')
    psql=(psql -h 127.0.0.1 -p $pg_port -U postgres -q -v ON_ERROR_STOP=1)
    "${psql[@]}" -d postgres -c "DROP DATABASE IF EXISTS trlbudget" -c "CREATE DATABASE trlbudget"
    "${psql[@]}" -d trlbudget -v defyear="$defyear" -f db/schema.sql -f db/seed.sql
}

start_web() {
    dotnet build TrlBudgetTransfer.csproj -nologo -v q
    cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    access_log off;
    client_body_temp_path $run/nginx-body;
    fastcgi_temp_path $run/nginx-fastcgi;
    server {
        listen 127.0.0.1:$web_port;
        charset utf-8;
        root $root;
        location ~ ^/(bin|obj|db|tests|\.run|\.git)/ { return 404; }
        location / {
            fastcgi_pass 127.0.0.1:$fcgi_port;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
    [ "$(id -u)" = 0 ] && sed -i '1i user root;' "$run/nginx.conf"
    nohup fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$fcgi_port \
        > "$run/fastcgi.log" 2>&1 &
    echo $! > "$run/fastcgi.pid"
    /usr/sbin/nginx -c "$run/nginx.conf"
    for _ in $(seq 1 120); do
        if curl -sf -o /dev/null "http://127.0.0.1:$web_port/stubs/SignIn.aspx"; then
            echo "Serving http://127.0.0.1:$web_port/"
            return 0
        fi
        sleep 1
    done
    echo "The site did not answer; see $run/fastcgi.log" >&2
    return 1
}

case "${1:-start}" in
    start) install_missing; stop; start_database; start_web ;;
    stop) stop ;;
    test)
        install_missing; stop; start_database; start_web
        status=0
        dotnet test tests/TrlBudgetTransfer.Tests.csproj -nologo || status=$?
        stop
        exit $status ;;
    *) echo "usage: bash run.sh [start|test|stop]" >&2; exit 2 ;;
esac
