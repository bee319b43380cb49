#!/usr/bin/env bash
# Starts (or stops) the stand-ins that replace what this machine cannot have: the site master's
# MariaDB database, its SFTP and PacketTransport bus, two devices' SSH/SFTP and the download
# server. Everything listens on loopback only; state lives in .run/ (see README).
#   stubs/standins.sh start | stop
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
run="$root/.run"
cd "$root"

stop() {
    for pidfile in "$run"/*.pid; do
        [ -e "$pidfile" ] || continue
        kill "$(cat "$pidfile")" 2>/dev/null || true
        rm -f "$pidfile"
    done
}

wait_port() {
    for _ in $(seq 1 50); do
        (exec 3<>"/dev/tcp/$1/$2") 2>/dev/null && return 0
        sleep 0.2
    done
    echo "stand-in on $1:$2 did not start" >&2
    return 1
}

background() {
    local name=$1; shift
    "$@" >"$run/$name.log" 2>&1 &
    echo $! >"$run/$name.pid"
}

if [ "$1" = stop ]; then
    stop
    exit 0
fi

stop
mkdir -p "$run"

# The site master's database: Debian's MariaDB with the master2pc schema and sample rows.
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null
fi
mysql -uroot <stubs/master2pc.sql

# Two devices (source and destination of a migration) and the site master's SFTP.
[ -d stubs/ssh-device/node_modules ] || (cd stubs/ssh-device && npm ci --silent)
for ip in 127.0.0.1 127.0.0.2; do
    background "device-$ip" node stubs/ssh-device/server.js --listen "$ip:56500" --root "$run/device-$ip" \
        --user solberix --password '<SSH_PASSWORD>'
done
background master node stubs/ssh-device/server.js --listen 127.0.0.1:2222 --root "$run/master" \
    --user master --password master --hostname master

# The master's log files of the last days, and a remote database on the migration source.
mkdir -p "$run/master/home/master/master2pc/Logs" "$run/device-127.0.0.1/usr/local/pinOS/Docker/mount/remote"
for i in 0 1 2 3; do
    day=$(date -d "-$i day" +%F)
    echo "$day 08:00:00 line 1 concentrator 2: no answer from sensor 3" >"$run/master/home/master/master2pc/Logs/Excepts $day.txt"
    echo "$day 08:00:00 master started" >"$run/master/home/master/master2pc/Logs/Logs $day.txt"
done
python3 -c "import sqlite3,sys; c=sqlite3.connect(sys.argv[1]); c.execute('create table if not exists apps(name text)'); c.execute(\"insert into apps values('remote')\"); c.commit()" \
    "$run/device-127.0.0.1/usr/local/pinOS/Docker/mount/remote/remote.sqlite"

# The master's PacketTransport bus (lines 1 and 2 on ports 4045 and 4046).
background bus python3 stubs/bus/packet_transport.py --host 127.0.0.1 --base-port 4044 --lines 1,2

# The download server with a small update.zip, appstore.xml and Remote.tar of its own.
mkdir -p "$run/download/files/usr/local/pinApps/system"
(
    cd "$run/download"
    echo "system update $(date +%F)" >files/usr/local/pinApps/system/version.txt
    rm -f update.zip && (cd files && python3 -m zipfile -c ../update.zip usr)
    echo '<?xml version="1.0"?><appstore><app name="Remote" file="Remote.tar"/></appstore>' >appstore.xml
    tar -cf Remote.tar -C files usr
)
background download python3 -m http.server 8000 --bind 127.0.0.1 --directory "$run/download"

for port in 127.0.0.1:56500 127.0.0.2:56500 127.0.0.1:2222 127.0.0.1:4045 127.0.0.1:4046 127.0.0.1:8000; do
    wait_port "${port%:*}" "${port#*:}"
done
echo "stand-ins running (logs in .run/)"
