#!/usr/bin/env bash
# Stand-in for the Oracle database: MariaDB in Oracle mode, which runs the service's SQL unchanged,
# on 127.0.0.1:3307 with its socket and data in .db/ (not in git). Creates the database and user
# that App.config's ConnString_ESSRCB names and loads src/Schema.sql. Returns at once when that
# server already runs.
set -e
cd "$(dirname "$0")/.."
dir=$PWD/.db
client="mariadb --no-defaults --socket=$dir/mysqld.sock -uroot"

if $client -e "SELECT 1" >/dev/null 2>&1; then
	exit 0
fi

fresh=
if [ ! -d "$dir/data" ]; then
	mkdir -p "$dir"
	mariadb-install-db --no-defaults --user=root --datadir="$dir/data" --auth-root-authentication-method=socket >"$dir/install.log"
	fresh=1
fi

mariadbd --no-defaults --user=root --datadir="$dir/data" --socket="$dir/mysqld.sock" --pid-file="$dir/mysqld.pid" \
	--bind-address=127.0.0.1 --port=3307 --sql-mode=ORACLE --log-error="$dir/error.log" >>"$dir/error.log" 2>&1 &

for i in $(seq 60); do
	$client -e "SELECT 1" >/dev/null 2>&1 && break
	sleep 1
done

if [ -n "$fresh" ]; then
	$client -e "CREATE DATABASE ESSRCB; CREATE USER 'sendmail'@'127.0.0.1' IDENTIFIED BY 'sendmail'; GRANT ALL ON ESSRCB.* TO 'sendmail'@'127.0.0.1';"
	$client ESSRCB < src/Schema.sql
fi
