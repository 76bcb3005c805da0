#!/usr/bin/env bash
# Starts the SQL Server stand-in (run as root): the PostgreSQL 15 cluster it hands on to, the login role
# and catalog views of setup.sql, and the TDS listener of Program.cs, in the background, once.
# Settings: SQLSERVER_PORT (1433), PGHOST (localhost), PGPORT (5432).
set -eu
here=$(cd "$(dirname "$0")" && pwd)
port=${SQLSERVER_PORT:-1433}
pg_ctlcluster 15 main status >/dev/null 2>&1 || pg_ctlcluster 15 main start
for db in postgres template1; do
    PGOPTIONS=--client-min-messages=warning runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 -d "$db" < "$here/setup.sql"
done
listening() { (exec 3<>"/dev/tcp/localhost/$port") 2>/dev/null; }
if ! listening; then
    dotnet build "$here/SqlServer.csproj" -c Release -o "$here/bin/out" -nologo -v q
    setsid nohup dotnet "$here/bin/out/SqlServer.dll" > "$here/bin/listener.log" 2>&1 < /dev/null &
    for _ in $(seq 100); do listening && break; sleep 0.2; done
    listening || { cat "$here/bin/listener.log"; exit 1; }
fi
echo "SQL Server stand-in on localhost,$port (login sa, password Codegen1)"
