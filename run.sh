#!/usr/bin/env bash
# ./run.sh start   builds the site, makes src/App_Data/cp.db if it is missing, starts the stand-ins and the site
# ./run.sh stop    stops all of them
# ./run.sh test    the same on a fresh database, runs the tests in tests/, stops everything again
set -eu
cd "$(dirname "$0")"
ROOT=$PWD RUN=$PWD/.run SITE=$PWD/src
PORT=${CP_PORT:-8080} FCGI=9000 PUSH=8091 SMTP=2525
DB=$SITE/App_Data/cp.db

stop() {
    for name in nginx fastcgi push smtp; do
        if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
    done
    sleep 1
}

start() {
    dotnet build "$SITE/tormeRia.csproj" -nologo -v q -clp:ErrorsOnly
    stop
    mkdir -p "$RUN/tmp"
    if [ ! -f "$DB" ]; then sqlite3 "$DB" < "$SITE/App_Data/schema.sql"; sqlite3 "$DB" < "$SITE/App_Data/seed.sql"; fi
    python3 -u stubs/push_stub.py $PUSH "$RUN/push.log" > "$RUN/push-stub.log" 2>&1 & echo $! > "$RUN/push.pid"
    python3 -u -W ignore -m smtpd -n -c DebuggingServer 127.0.0.1:$SMTP >> "$RUN/mail.log" 2>&1 & echo $! > "$RUN/smtp.pid"
    fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FCGI > "$RUN/fastcgi.log" 2>&1 & echo $! > "$RUN/fastcgi.pid"
    sed -e "s|@RUN@|$RUN|g" -e "s|@SITE@|$SITE|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI@|$FCGI|g" host/nginx.conf > "$RUN/nginx.conf"
    nginx -p "$RUN" -c "$RUN/nginx.conf" -e "$RUN/nginx-error.log" > /dev/null 2>&1 &
    for i in $(seq 1 120); do
        if curl -sf -o /dev/null "http://127.0.0.1:$PORT/Account/Login"; then
            echo "CP site: http://127.0.0.1:$PORT/Account/Login  (sign in as admin@cp.example / Admin#2026)"
            return 0
        fi
        sleep 1
    done
    echo "the site did not answer; see $RUN/fastcgi.log" >&2
    return 1
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    test)
        stop
        rm -f "$DB" "$DB-wal" "$DB-shm" "$RUN/push.log" "$RUN/mail.log"
        start
        trap stop EXIT
        CP_URL="http://127.0.0.1:$PORT" CP_DB="$DB" CP_RUN="$RUN" dotnet test tests/CP.Tests/CP.Tests.csproj -nologo
        ;;
    *) echo "usage: $0 start|stop|test" >&2; exit 2 ;;
esac
