#!/bin/bash
# Builds the add-in, the stand-ins and the tests, runs the tests under Mono and Xvfb, and ends
# with one line "N passed, N failed". Installs Mono and Xvfb from Debian's packages when missing.
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
    sudo=$([ "$(id -u)" = 0 ] || echo sudo)
    $sudo apt-get update && $sudo apt-get install -y mono-devel libmono-system-windows-forms4.0-cil xvfb || exit 1
fi
dotnet build tests/Tests.csproj -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
# MONO_IOMAP lets the add-in's paths with backslashes stay as they are.
output=$(MONO_IOMAP=all xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll 2>&1)
status=$?
echo "$output"
summary=$(echo "$output" | grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' | tr -cs '0-9' ' ')
if [ -z "$summary" ]; then
    echo "0 passed, 1 failed"
    exit 1
fi
read total errors failed skipped <<< "$summary"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $status
