#!/usr/bin/env bash
# Builds and runs the xunit tests (tests/Vech_API.Tests), then starts the service with start.sh
# and checks it over HTTP as a user would; closes with the line "N passed, N failed".
set -uo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
cd "$root"
passed=0
failed=0

log=$(mktemp)
dotnet test Vech_API.sln 2>&1 | tee "$log"
summary=$(grep -E '^(Passed|Failed)!' "$log" | tail -n 1)
if [ -n "$summary" ]; then
    passed=$(echo "$summary" | sed -E 's/.*Passed: *([0-9]+).*/\1/')
    failed=$(echo "$summary" | sed -E 's/.*Failed: *([0-9]+).*/\1/')
else
    echo "xunit: no test summary (build failed?)"
    failed=1
fi

check() { # name, expected, actual
    if [ "$2" = "$3" ]; then
        passed=$((passed + 1))
        echo "server: $1: ok"
    else
        failed=$((failed + 1))
        echo "server: $1: expected '$2', got '$3'"
    fi
}

base=http://127.0.0.1:8080
mkdir -p .run
./start.sh > .run/start.log 2>&1 &
server_pid=$!
for _ in $(seq 120); do
    [ "$(curl -s -o /dev/null -w '%{http_code}' $base/swagger/ui/index)" = 200 ] && break
    sleep 1
done

check "GET / redirects" "302 $base/swagger/ui/index" "$(curl -s -o /dev/null -w '%{http_code} %{redirect_url}' $base/)"
check "GET /swagger redirects" "302 $base/swagger/ui/index" "$(curl -s -o /dev/null -w '%{http_code} %{redirect_url}' $base/swagger)"
check "Swagger UI lists operations" "1" "$(curl -s $base/swagger/ui/index | grep -c '<b>POST</b> /api/home/login')"
check "Swagger document" '"2.0"' "$(curl -s $base/swagger/docs/v1 | sed -n 's/.*"swagger": \(.*\),/\1/p')"
json=(-s -o /dev/null -w '%{http_code}' -H 'Content-Type: application/json')
check "POST api/shopdetails" 200 "$(curl "${json[@]}" -d '{"shopName":"Smoke Motors","loginId":"smoke","password":"smoke"}' $base/api/shopdetails)"
check "POST api/home/login" 200 "$(curl "${json[@]}" -d '{"loginId":"smoke","password":"smoke"}' $base/api/home/login)"
card='{"jobDateTime":"2026-12-14T10:00:00","customerName":"Smoke","mobileNumber":"1","regNo":"SMOKE1","lineItems":[{"description":"Check","quantity":1,"rate":10}]}'
id=$(curl -s -H 'Content-Type: application/json' -d "$card" $base/api/JobCard | sed -n 's/.*"jobCardId":\([0-9]*\).*/\1/p')
check "POST api/JobCard, then its invoice PDF" "%PDF" "$(curl -s $base/api/JobCard/${id:-0}/DownloadInvoicePdf | head -c 4)"

kill "$server_pid" 2>/dev/null
wait "$server_pid" 2>/dev/null
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
