#!/usr/bin/env bash
# Installs MariaDB where it is missing, starts it, creates the database royaltyfunds and its user,
# loads the layer's schema and the main system's stub table, then runs the command it is given.
set -euo pipefail
cd "$(dirname "$0")"
sudo=; [ "$(id -u)" = 0 ] || sudo=sudo
if ! command -v mariadbd >/dev/null; then
  $sudo apt-get update -qq
  $sudo env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
$sudo mariadb-admin ping --silent 2>/dev/null || $sudo service mariadb start
$sudo mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS royaltyfunds;
CREATE USER IF NOT EXISTS 'royalty'@'127.0.0.1' IDENTIFIED BY 'royalty';
GRANT ALL ON royaltyfunds.* TO 'royalty'@'127.0.0.1';
SQL
$sudo mariadb royaltyfunds < stubs/MainSystem.sql
$sudo mariadb royaltyfunds < src/ExtendDb/Schema.sql
exec "$@"
