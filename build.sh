#!/usr/bin/env bash
# Builds kActivation.exe, the stand-ins in stubs/ and the tests, then runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

rtu=stubs/rtu_windows
mkdir -p $rtu/bin
gcc -c -fPIC -O2 -Wall -o $rtu/bin/rtu_windows.o $rtu/rtu_windows.c
objcopy --redefine-sym rtu_get_version='#1' --redefine-sym rtu_get_info='#2' --redefine-sym rtu_free='#3' \
    --redefine-sym rtu_update='#4' --redefine-sym rtu_transfer='#6' $rtu/bin/rtu_windows.o
gcc -shared -o $rtu/bin/librtu_windows.so $rtu/bin/rtu_windows.o
export LD_LIBRARY_PATH="$PWD/$rtu/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"

dotnet build stubs/EmsServer -nologo
dotnet build tests/kActivation.Tests -nologo

runner="$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$runner" tests/kActivation.Tests/bin/Debug/net48/kActivation.Tests.dll -parallel none
