#!/usr/bin/env bash
# Builds the site and starts it on loopback: MariaDB when it is not running, the database and its user
# when missing, the schema, fastcgi-mono-server4 and nginx. "./run.sh test" loads a fresh database with
# tests/data.sql instead, runs the tests and stops what it started.
set -eu
cd "$(dirname "$0")"
site=$PWD/src/drabenex
url=http://127.0.0.1:8080/inventory/DataXML/CountStockConfigXML.aspx
dotnet build src/drabenex -nologo -v q
pgrep -x mariadbd > /dev/null || { service mariadb start; db=1; }
[ "${1:-}" != test ] || mysql -e "DROP DATABASE IF EXISTS drabenex"
mysql -e "CREATE DATABASE IF NOT EXISTS drabenex; CREATE USER IF NOT EXISTS drabenex@'127.0.0.1' IDENTIFIED BY 'drabenex';
    GRANT ALL ON drabenex.* TO drabenex@'127.0.0.1'"
mysql drabenex < "$site/App_Data/schema.sql"
fastcgi-mono-server4 /applications=/:"$site/" /socket=tcp:127.0.0.1:9000 > /tmp/drabenex-fastcgi.log 2>&1 &
pids=$!
nginx -p "$PWD/" -c "$PWD/nginx.conf" > /tmp/drabenex-nginx.log 2>&1 &
pids="$pids $!"
if [ "${1:-}" != test ]; then
    echo "$url?action=loadCountingType&langId=1"
    exit
fi
trap 'kill $pids; [ -z "${db:-}" ] || kill $(cat /run/mysqld/mysqld.pid)' EXIT
mysql drabenex < tests/data.sql
# The first request compiles the page.
curl -sf --retry 30 --retry-delay 2 --retry-all-errors -o /dev/null "$url"
dotnet test tests -nologo
