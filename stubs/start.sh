#!/usr/bin/env bash
# Starts the web service stand-in on 127.0.0.1:PORT (default 8000), then the app on the device
# stand-in pointed at it; the web service stops when the app ends.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${1:-8000}"
dotnet build stubs/Server -v q -nologo >/dev/null
dotnet build stubs/Device -v q -nologo >/dev/null
dotnet run --no-build --project stubs/Server -- --urls "http://127.0.0.1:$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.5; done
dotnet run --no-build --project stubs/Device -- "http://127.0.0.1:$port/api"
