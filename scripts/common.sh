# Shared by start.sh and test.sh: installs what is missing, builds, starts and stops the services.
set -euo pipefail
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
RUN=$ROOT/run
export SMS_OUTBOX=$RUN/sms-outbox.txt
mkdir -p "$RUN"

install_packages() {
    local missing=()
    for p in mono-complete mono-fastcgi-server4 libmono-microsoft-web-infrastructure1.0-cil nginx-light mariadb-server curl; do
        dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
    done
    if [ ${#missing[@]} -gt 0 ]; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y "${missing[@]}"
    fi
    (cd "$ROOT/src" && npm ci --no-audit --no-fund)
}

build() {
    dotnet build "$ROOT/src/ValraVik.csproj" -nologo -v q
}

# Starts MariaDB and loads the schema when the database is missing; "fresh" drops it first.
start_database() {
    service mariadb start
    [ "${1:-}" = fresh ] && mysql -e "DROP DATABASE IF EXISTS valravik"
    if ! mysql -e "USE valravik" 2>/dev/null; then
        mysql -e "CREATE DATABASE valravik; CREATE USER IF NOT EXISTS 'valravik'@'%' IDENTIFIED BY 'valravik';
            GRANT ALL ON valravik.* TO 'valravik'@'%';"
        mysql valravik < "$ROOT/src/App_Data/schema.sql"
        : > "$SMS_OUTBOX"
    fi
}

start_site() {
    stop_site
    mkdir -p "$ROOT/src/FileUpload" "$ROOT/src/RegFileSign"
    nohup python3 "$ROOT/stubs/services.py" "$SMS_OUTBOX" > "$RUN/stubs.log" 2>&1 &
    echo $! > "$RUN/stubs.pid"
    nohup fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:9000 > "$RUN/mono.log" 2>&1 &
    echo $! > "$RUN/mono.pid"
    nginx -p "$ROOT/" -c scripts/nginx.conf
    for _ in $(seq 90); do
        curl -sf -o /dev/null http://127.0.0.1:8080/Login/LoginDetail && return 0
        sleep 2
    done
    echo "The site did not answer; see $RUN/mono.log" >&2
    return 1
}

stop_site() {
    [ -f "$RUN/nginx.pid" ] && nginx -p "$ROOT/" -c scripts/nginx.conf -s stop 2>/dev/null
    for name in stubs mono; do
        [ -f "$RUN/$name.pid" ] && kill "$(cat "$RUN/$name.pid")" 2>/dev/null
        rm -f "$RUN/$name.pid"
    done
    sleep 1
}
