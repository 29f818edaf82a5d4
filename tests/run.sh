#!/usr/bin/env bash
# Installs what is missing (install.sh), builds, starts the stand-ins and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
bash install.sh
# restore and build before the proxy is set: the package feed is reached directly, never through the stand-in
dotnet build tests/Alike.Tests
[ -f stubs/start.sh ] && bash stubs/start.sh
trap '[ -f stubs/stop.sh ] && bash stubs/stop.sh' EXIT
export MONO_IOMAP=all
export http_proxy=http://127.0.0.1:${STUB_PORT:-18888}/ https_proxy=http://127.0.0.1:${STUB_PORT:-18888}/
export no_proxy=127.0.0.1,localhost
log=$(mktemp)
rc=0
xvfb-run -a dotnet test tests/Alike.Tests --no-build --logger "console;verbosity=normal" 2>&1 | tee "$log" || rc=$?
passed=$(grep -Eo '^ +Passed: +[0-9]+' "$log" | grep -Eo '[0-9]+' | tail -n1 || true)
failed=$(grep -Eo '^ +Failed: +[0-9]+' "$log" | grep -Eo '[0-9]+' | tail -n1 || true)
echo "tests: ${passed:-0} passed, ${failed:-0} failed"
rm -f "$log"
exit $rc
