#!/usr/bin/env bash
# Builds everything (program, stand-ins, tests) and runs the tests under Mono and Xvfb. The job
# tests open a pseudo-terminal as the serial port through the LD_PRELOAD shim of stubs/ptyshim;
# as they mostly wait on the line, the PDL/ADL jobs run in a second runner beside the others.
set -e
cd "$(dirname "$0")/.."
dotnet build ConfRadio.slnx
gcc -shared -fPIC -o stubs/ptyshim/ptyshim.so stubs/ptyshim/ptyshim.c -ldl
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a env LD_PRELOAD="$PWD/stubs/ptyshim/ptyshim.so" bash -c '
mono "$0" "$1" -parallel none -class ConfRadio.Tests.PacificCrestJobTests & pacific_pid=$!
mono "$0" "$1" -parallel none -noclass ConfRadio.Tests.PacificCrestJobTests; rest=$?
wait $pacific_pid && exit $rest' "$runner" tests/ConfRadio.Tests/bin/Debug/net48/ConfRadio.Tests.dll
