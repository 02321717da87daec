#!/usr/bin/env bash
# Builds the library and its tests and runs every test under Mono and Xvfb.
# The exit code is the tests' result.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
export MONO_IOMAP=all
xvfb-run -a dotnet test "$root/tests/RegServerControl.Tests.csproj" -nologo
