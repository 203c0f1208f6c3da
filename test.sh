#!/usr/bin/env bash
# Builds every project and runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build wex_Other2.slnx -v q -nologo
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/Tests.dll
