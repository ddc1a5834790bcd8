#!/usr/bin/env bash
# Builds the solution and runs every test under Mono; prints "N passed, N failed".
# Run from a checkout as root (the web-services stand-in edits /etc/hosts and listens on 80/443):
#   bash test.sh [xunit.console options, e.g. -class GARLAVEX.Tests.ConnectorTests]
set -uo pipefail
cd "$(dirname "$0")"
root=$(pwd)
run="${GARLAVEX_TEST_RUN:-$root/test-run}"  # another folder and port let two runs share a checkout
port="${GARLAVEX_SQL_PORT:-14330}"
# One run at a time on this machine: the web-services stand-in needs ports 80 and 443.
exec 9>"${TMPDIR:-/tmp}/garlavex-test.lock"
flock 9
rm -rf "$run" && mkdir -p "$run"

dotnet build GARLAVEX.sln -nologo -v q || { echo "0 passed, 1 failed"; echo "build failed"; exit 1; }

# The project's settings under Mono: the registry (XML files) and the Folder setting live in
# the test run's folder; paths built with "\" are mapped by MONO_IOMAP.
export MONO_REGISTRY_PATH="$run/registry" GARLAVEX_TEST_ROOT="$run" MONO_IOMAP=all
export MONO_EVENTLOG_TYPE="local:$run/eventlog"

# The SQL Server stand-in (stubs/SqlServer) on this machine, one SQLite file per database.
export GARLAVEX_SQL_SERVER="127.0.0.1,$port" GARLAVEX_SQL_USER=sa
export GARLAVEX_SQL_PASSWORD="test-$(date +%s%N | tail -c 9)"
dotnet stubs/SqlServer/bin/SqlServerStandIn.dll --port "$port" --data "$run/data" \
  --user "$GARLAVEX_SQL_USER" --password "$GARLAVEX_SQL_PASSWORD" > "$run/sqlserver.log" 2>&1 &
sql_pid=$!

# The web-services stand-in (stubs/WebServices: connector hub and Central) on ports 80 and 443 of
# this machine; setup-hosts.sh (root) resolves the proxies' hosts here and makes Mono trust its CA.
bash stubs/WebServices/setup-hosts.sh > "$run/setup-hosts.log"
cp stubs/WebServices/orders.json "$run/orders.json"
export GARLAVEX_WEB_LOG="$run/webservices-calls.log" GARLAVEX_WEB_VERSION_FILE="$run/connector-version.txt"
dotnet stubs/WebServices/bin/WebServicesStandIn.dll --version 1.0.0.0 --version-file "$GARLAVEX_WEB_VERSION_FILE" --log "$GARLAVEX_WEB_LOG" \
  --orders "$run/orders.json" --cert stubs/WebServices/certs/server.crt \
  --key stubs/WebServices/certs/server.key > "$run/webservices.log" 2>&1 &
web_pid=$!
trap 'kill $sql_pid $web_pid 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.2; done
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null && break; sleep 0.2; done

# Under Xvfb: the connector's installer shows the database settings dialog (a test answers it).
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
xvfb-run -a mono "$runner" tests/GARLAVEX.Tests/bin/GARLAVEX.Tests.dll -noshadow -nologo -xml "$run/results.xml" "$@" | tee "$run/xunit.log"
rc=${PIPESTATUS[0]}
total=$(grep -o 'Total: [0-9]*' "$run/xunit.log" | tail -1 | grep -o '[0-9]*')
failed=$(grep -o 'Failed: [0-9]*' "$run/xunit.log" | tail -1 | grep -o '[0-9]*')
errors=$(grep -o 'Errors: [0-9]*' "$run/xunit.log" | tail -1 | grep -o '[0-9]*')
skipped=$(grep -o 'Skipped: [0-9]*' "$run/xunit.log" | tail -1 | grep -o '[0-9]*')
total=${total:-0}; failed=$(( ${failed:-0} + ${errors:-0} )); skipped=${skipped:-0}
echo "$(( total - failed - skipped )) passed, $failed failed"
[ "$rc" -eq 0 ] && [ "$total" -gt 0 ] && [ "$failed" -eq 0 ]
