#!/usr/bin/env bash
# Builds kActivation.exe, the stand-ins in stubs/ and the tests, then runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build stubs/EmsServer -nologo
dotnet build tests/kActivation.Tests -nologo

runner="$(dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
mono "$runner" tests/kActivation.Tests/bin/Debug/net48/kActivation.Tests.dll -parallel none
