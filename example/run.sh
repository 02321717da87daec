#!/usr/bin/env bash
# Builds the example and runs it under Mono in the current directory; the one optional argument is
# a connection string. Run from the repo root: ./example/run.sh ["Server=127.0.0.1,14330;..."]
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/example/Example.csproj" -nologo -v q
make -s -C "$root/stubs/kernel32"
dotnet build "$root/stubs/System.Management/System.Management.csproj" -nologo -v q
export MONO_PATH="$root/stubs/System.Management/bin/Debug/net48${MONO_PATH:+:$MONO_PATH}"
export MONO_IOMAP=all
export LD_LIBRARY_PATH="$root/stubs/kernel32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
exec mono "$root/example/bin/Debug/net48/Example.exe" "$@"
