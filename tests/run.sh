#!/usr/bin/env bash
# Builds everything (program, stand-ins, tests) and runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")/.."
dotnet build ConfRadio.slnx
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/ConfRadio.Tests/bin/Debug/net48/ConfRadio.Tests.dll -parallel none
