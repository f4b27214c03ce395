#!/usr/bin/env bash
# Starts the server stand-in on loopback, points the game at it and runs the start (options pass through).
set -e
cd "$(dirname "$0")/.."
dotnet build Game.slnx --nologo -v q >&2
port=${PORT:-8642}
dotnet stubs/server/bin/Debug/net10.0/Server.dll --port "$port" >/dev/null &
server=$!
trap 'kill $server' EXIT
sleep 1
UNITY_SERVER=http://127.0.0.1:$port dotnet example/bin/Debug/net10.0/Example.dll "$@"
