#!/usr/bin/env bash
# Builds Vech API, makes src/App_Data/vech.db from src/App_Data/schema.sql when it is missing,
# and serves http://127.0.0.1:8080/ through nginx and fastcgi-mono-server4 (stubs/nginx.conf)
# until stopped; both stop with it.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"

dotnet build src/Vech_API.csproj -nologo -v quiet
[ -f src/App_Data/vech.db ] || sqlite3 src/App_Data/vech.db < src/App_Data/schema.sql
mkdir -p .run

fastcgi-mono-server4 /applications=/:"$root/src/" /socket=tcp:127.0.0.1:9000 &
mono_pid=$!
nginx -p "$root/" -c stubs/nginx.conf -e .run/nginx-error.log &
nginx_pid=$!
trap 'kill $mono_pid $nginx_pid 2>/dev/null || true' EXIT
trap 'exit 0' INT TERM

echo "Vech API: http://127.0.0.1:8080/ (Ctrl+C stops it)"
wait -n
