#!/usr/bin/env bash
# Installs what is missing, starts MariaDB on 127.0.0.1 (or reuses the one running there) and loads
# db/schema.sql fresh into database $NYX_DB (default nyx), then builds the site.
set -euo pipefail
cd "$(dirname "$0")/.."
DB=${NYX_DB:-nyx}
DATA=${NYX_DATA:-/tmp/nyx-db}
SOCK=$DATA/mysqld.sock

need=""
for p in mono-complete mono-fastcgi-server4 nginx-light mariadb-server mariadb-client; do
  dpkg -s "$p" >/dev/null 2>&1 || need="$need $p"
done
if [ -n "$need" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $need >/dev/null
fi

if ! mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1; then
  if [ ! -d "$DATA/mysql" ]; then
    mkdir -p "$DATA"
    mariadb-install-db --user=root --datadir="$DATA" --auth-root-authentication-method=socket --skip-test-db >/dev/null
  fi
  mariadbd --no-defaults --user=root --datadir="$DATA" --socket="$SOCK" --pid-file="$DATA/mysqld.pid" \
    --bind-address=127.0.0.1 --port=3306 --log-error="$DATA/error.log" &
  for i in $(seq 60); do mariadb-admin --socket="$SOCK" ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb --socket="$SOCK" -u root <<SQL
DROP DATABASE IF EXISTS \`$DB\`;
CREATE DATABASE \`$DB\` CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'nyx'@'127.0.0.1' IDENTIFIED BY 'nyx';
CREATE USER IF NOT EXISTS 'nyx'@'localhost' IDENTIFIED BY 'nyx';
GRANT ALL ON \`nyx%\`.* TO 'nyx'@'127.0.0.1';
GRANT ALL ON \`nyx%\`.* TO 'nyx'@'localhost';
SQL
mariadb --socket="$SOCK" -u root "$DB" < db/schema.sql

dotnet build src/Nyx.csproj -nologo -v q
