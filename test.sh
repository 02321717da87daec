#!/usr/bin/env bash
# Builds the library, its tests and the stand-ins in stubs/, starts the SQL Server stand-in on a
# free loopback port with a fresh database, and runs every test under Mono and Xvfb.
# The exit code is the tests' result.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
source "$root/stubs/mono-env.sh"

dotnet build "$root/stubs/SqlServer/SqlServer.csproj" -nologo -v q
work=$(mktemp -d)
dotnet "$root/stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll" 0 "$work/reg.db" > "$work/server.out" &
server=$!
trap 'kill $server; rm -rf "$work"' EXIT
for _ in $(seq 100); do grep -q Listening "$work/server.out" && break; sleep 0.1; done
port=$(sed -n 's/^Listening on 127.0.0.1,//p' "$work/server.out")
export REGSERVERCONTROL_SQL="Server=127.0.0.1,$port;User ID=sa;Password=sa"

xvfb-run -a dotnet test "$root/tests/RegServerControl.Tests.csproj" -nologo
