#!/usr/bin/env bash
# Builds the example and runs it under Mono in the current directory; the one optional argument is
# a connection string. Run from the repo root: ./example/run.sh ["Server=127.0.0.1,14330;..."]
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/example/Example.csproj" -nologo -v q
source "$root/stubs/mono-env.sh"
exec mono "$root/example/bin/Debug/net48/Example.exe" "$@"
