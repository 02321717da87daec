#!/usr/bin/env bash
# Builds the library and its tests and runs every test under Mono and Xvfb.
# The exit code is the tests' result.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
export MONO_IOMAP=all
make -s -C "$root/stubs/kernel32"
dotnet build "$root/stubs/System.Management/System.Management.csproj" -nologo -v q
export MONO_PATH="$root/stubs/System.Management/bin/Debug/net48${MONO_PATH:+:$MONO_PATH}"
export LD_LIBRARY_PATH="$root/stubs/kernel32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
xvfb-run -a dotnet test "$root/tests/RegServerControl.Tests.csproj" -nologo
