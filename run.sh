#!/usr/bin/env bash
# Builds the site, creates the databases when missing, and serves it on http://localhost:8080/
# through fastcgi-mono-server4 behind nginx, in the foreground; Ctrl-C stops both.
set -e
cd "$(dirname "$0")"
dotnet build src/Backend.csproj -nologo -v q
data=src/App_Data
[ -f $data/pst.db ] || sqlite3 $data/pst.db < $data/psttable.sql
[ -f $data/samplepst.db ] || cat $data/psttable.sql $data/sample.sql | sqlite3 $data/samplepst.db
mkdir -p run
fastcgi-mono-server4 /applications=/:$PWD/src,/pstexecsummary:$PWD/stubs/PstExecSummary /socket=tcp:127.0.0.1:9000 &
fcgi=$!
nginx -p "$PWD" -c nginx.conf &
web=$!
trap 'kill $fcgi $web 2>/dev/null' EXIT
trap exit INT TERM
echo "Serving on http://localhost:8080/"
wait
