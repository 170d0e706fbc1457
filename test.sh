#!/usr/bin/env bash
# Builds the site and the tests, creates fresh databases, starts the host (run.sh), runs the
# tests against it and stops the host; exits non-zero on any failure.
set -e
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q
rm -f src/App_Data/*.db
mkdir -p run
./run.sh > run/host.log 2>&1 &
host=$!
for i in $(seq 180); do
    [ "$(curl -s -m 60 -o /dev/null -w '%{http_code}' http://localhost:8080/Deploy.aspx)" = 200 ] && break
    sleep 1
done
status=0
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Tests.dll || status=$?
kill $host
wait $host || true
exit $status
