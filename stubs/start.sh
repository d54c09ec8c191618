#!/usr/bin/env bash
# Starts the replacement Tether Web API on 127.0.0.1:5080, then the device (stubs/AndroidHost) with the app.
# Device commands are read from stdin; the app's data and the server's state live in ./device-data.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build -nologo -v q stubs/TetherApi >/dev/null
dotnet build -nologo -v q stubs/AndroidHost >/dev/null
mkdir -p device-data
dotnet stubs/TetherApi/bin/Debug/net10.0/TetherApi.dll --port 5080 --state device-data/tetherapi-state.json >device-data/tetherapi.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null; do sleep 0.2; done
dotnet stubs/AndroidHost/bin/Debug/net10.0/AndroidHost.dll --data device-data "$@"
