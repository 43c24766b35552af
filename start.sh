#!/usr/bin/env bash
# Builds the site, makes src/App_Data/timetrack.db from schema.sql when it is missing, and serves
# src/ on http://127.0.0.1:8080/ with Mono's FastCGI server behind nginx; stops both when it ends.
set -e
cd "$(dirname "$0")"
dotnet build src
[ -f src/App_Data/timetrack.db ] || sqlite3 src/App_Data/timetrack.db < src/App_Data/schema.sql
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
/usr/sbin/nginx -p "$PWD/" -c deploy/nginx.conf &
wait -n
