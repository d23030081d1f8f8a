#!/usr/bin/env bash
# Installs Mono where it is missing, builds the program, the framework stand-in and the tests, and
# runs the tests under Mono with xunit's console runner; ends with the line "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."

if ! dpkg -s mono-complete >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi

dotnet build tests/BririDex.Tests -c Release -nologo -v quiet

packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
output=tests/BririDex.Tests/bin/Release/net48
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" "$output/BririDex.Tests.dll" \
    -noshadow -xml "$output/results.xml" || status=$?

passed=$(grep -o 'passed="[0-9]*"' "$output/results.xml" | head -1 | tr -dc 0-9)
failed=$(grep -o 'failed="[0-9]*"' "$output/results.xml" | head -1 | tr -dc 0-9)
echo "$passed passed, $failed failed"
[ "$status" -eq 0 ] && [ "$failed" -eq 0 ] && [ "$passed" -gt 0 ]
