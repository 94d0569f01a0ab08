#!/bin/bash
# Builds all four parts and the tests, then runs the tests under Mono and Xvfb.
# The runner is copied beside Tests.dll and run without an AppDomain of its own, so that
# Application.StartupPath is the output folder, where the program's XML data lies.
set -e
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly
OUT=tests/bin/Debug/net48
RUNNER="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48"
cp "$RUNNER"/* "$OUT"/
MONO_IOMAP=all timeout 2400 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$OUT/xunit.console.exe" "$OUT/Tests.dll" -noappdomain -parallel none "$@"
