#!/bin/sh
# Stand-in for the maker's MySQL servers (Common.Get_IPInfo: db.vendor.example:3307, database ETB;
# in China, and in Simplified Chinese without internet, db-cn.vendor.example:3306, database etb):
# one local MariaDB on 127.0.0.1:3307 and :3306 (extra port, as many connections) with
# stubs/db/schema.sql in both databases, each connection string's user and password, TLS with a
# self-signed certificate, and the maker's host names pointed at 127.0.0.1 in /etc/hosts.
# Usage: start.sh        start (safe to run again; keeps data across restarts)
#        start.sh stop   stop it
# Data lives in $BRIRONIX_DB_DIR (default /var/tmp/brironix-mariadb); stop and delete it to reset.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
DATA=${BRIRONIX_DB_DIR:-/var/tmp/brironix-mariadb}
SOCK=$DATA/mysqld.sock
ME=$(id -un)

if [ "$1" = stop ]; then
  if [ -f "$DATA/mysqld.pid" ]; then
    PID=$(cat "$DATA/mysqld.pid")
    kill "$PID" 2>/dev/null || true
    while kill -0 "$PID" 2>/dev/null; do sleep 0.5; done
  fi
  exit 0
fi

if ! command -v mariadbd >/dev/null 2>&1; then
  apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mariadb-server
fi

ping_db() { mariadb-admin --no-defaults --socket="$SOCK" -uroot ping >/dev/null 2>&1; }

if ! ping_db; then
  if [ ! -d "$DATA/mysql" ]; then
    mkdir -p "$DATA"
    mariadb-install-db --no-defaults --datadir="$DATA" --user="$ME" \
      --auth-root-authentication-method=normal --skip-test-db >"$DATA/install.log" 2>&1
  fi
  # A self-signed certificate, so that the connections that ask for TLS get it.
  if [ ! -f "$DATA/server-cert.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=db.vendor.example" \
      -keyout "$DATA/server-key.pem" -out "$DATA/server-cert.pem" >/dev/null 2>&1
  fi
  setsid mariadbd --no-defaults --datadir="$DATA" --user="$ME" \
    --ssl-cert="$DATA/server-cert.pem" --ssl-key="$DATA/server-key.pem" \
    --bind-address=127.0.0.1 --port=3307 --extra-port=3306 --extra-max-connections=151 \
    --socket="$SOCK" --pid-file="$DATA/mysqld.pid" \
    --log-error="$DATA/error.log" --character-set-server=utf8mb4 \
    --collation-server=utf8mb4_general_ci </dev/null >/dev/null 2>&1 &
  i=0
  until ping_db; do
    i=$((i + 1))
    if [ $i -gt 60 ]; then echo "MariaDB did not start, see $DATA/error.log" >&2; exit 1; fi
    sleep 0.5
  done
fi

# Users and passwords exactly as the connection strings write them, with the plugin
# Connector/NET 8.0.31 logs in with. The program only reads, inserts and updates.
mariadb --no-defaults --socket="$SOCK" -uroot <<'EOF'
CREATE DATABASE IF NOT EXISTS ETB CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '<DB_USER>'@'%' IDENTIFIED VIA mysql_native_password USING PASSWORD('<DB_PASSWORD>');
CREATE USER IF NOT EXISTS '<DB_USER>'@'localhost' IDENTIFIED VIA mysql_native_password USING PASSWORD('<DB_PASSWORD>');
GRANT SELECT, INSERT, UPDATE ON ETB.* TO '<DB_USER>'@'%';
GRANT SELECT, INSERT, UPDATE ON ETB.* TO '<DB_USER>'@'localhost';
CREATE DATABASE IF NOT EXISTS etb CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS '<DB_USER_CN>'@'%' IDENTIFIED VIA mysql_native_password USING PASSWORD('<DB_PASSWORD_CN>');
CREATE USER IF NOT EXISTS '<DB_USER_CN>'@'localhost' IDENTIFIED VIA mysql_native_password USING PASSWORD('<DB_PASSWORD_CN>');
GRANT SELECT, INSERT, UPDATE ON etb.* TO '<DB_USER_CN>'@'%';
GRANT SELECT, INSERT, UPDATE ON etb.* TO '<DB_USER_CN>'@'localhost';
EOF
mariadb --no-defaults --socket="$SOCK" -uroot ETB <"$HERE/schema.sql"
mariadb --no-defaults --socket="$SOCK" -uroot etb <"$HERE/schema.sql"

# Host names the code names: database (Common.Get_IPInfo) and web (Common.Check_and_DownloadManual, PROG URLs).
for h in db.vendor.example db-cn.vendor.example www.vendor.example www.vendor-cn.example files.vendor.example; do
  awk -v h="$h" '$1 == "127.0.0.1" { for (i = 2; i <= NF; i++) if ($i == h) f = 1 } END { exit !f }' /etc/hosts ||
    echo "127.0.0.1 $h" >>/etc/hosts
done
echo "MariaDB stand-in on 127.0.0.1:3307 (database ETB) and :3306 (database etb), data in $DATA"
