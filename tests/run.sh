#!/usr/bin/env bash
# Builds the game, the stand-ins, the start and the tests, then runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
set +e
MONO_IOMAP=all mono "$runner" tests/bin/Debug/Tests.dll -parallel none | tee /tmp/xunit-out.txt
rc=${PIPESTATUS[0]}
pkill -f "GameServer.exe --data /tmp/aircombat-test-" || true
set -e
sum=$(grep -E "Total: [0-9]+" /tmp/xunit-out.txt | tail -1)
total=$(echo "$sum" | sed -E 's/.*Total: ([0-9]+).*/\1/')
bad=$(( $(echo "$sum" | sed -E 's/.*Errors: ([0-9]+).*/\1/') + $(echo "$sum" | sed -E 's/.*Failed: ([0-9]+).*/\1/') ))
grep -A 25 "\[FAIL\]" /tmp/xunit-out.txt || true
echo "tests: $(( total - bad )) passed, $bad failed"
exit $rc
