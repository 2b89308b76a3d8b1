#!/usr/bin/env bash
# Starts the SQL Server stand-in: Debian's PostgreSQL (its cluster, a role and a database for the
# stand-in), then the stand-in itself in the background, listening as .\TORBETO on 127.0.0.1:1433.
# Settings: settings.json beside this file, or SQLSERVER_<NAME> in the environment.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
version="$(ls /etc/postgresql | sort -n | tail -1)"
pg_ctlcluster "$version" main start 2>/dev/null || true
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
if ! su postgres -c "psql -tAc \"select 1 from pg_roles where rolname = 'sqlserver'\"" | grep -q 1; then
    su postgres -c "psql -qc \"create role sqlserver superuser login password 'sqlserver'\""
    su postgres -c "createdb -O sqlserver sqlserver"
fi
dotnet build -v q -nologo "$here/SqlServer.csproj" >/dev/null
if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
    nohup dotnet "$here/bin/Debug/net10.0/SqlServer.dll" > "${SQLSERVER_LOG:-/tmp/sqlserver.log}" 2>&1 &
    for i in $(seq 1 60); do (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 1; done
fi
echo "SQL Server stand-in running (log: ${SQLSERVER_LOG:-/tmp/sqlserver.log})"
