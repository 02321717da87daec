# Sourced by test.sh and example/run.sh with $root set: builds the kernel32 and WMI stand-ins and
# makes Mono use them, with MONO_IOMAP=all for the library's backslash paths.
make -s -C "$root/stubs/kernel32"
dotnet build "$root/stubs/System.Management/System.Management.csproj" -nologo -v q
export MONO_IOMAP=all
export LD_LIBRARY_PATH="$root/stubs/kernel32${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export MONO_PATH="$root/stubs/System.Management/bin/Debug/net48${MONO_PATH:+:$MONO_PATH}"
