#!/usr/bin/env bash
# Starts the stand-in server, then the app (WinUI/Program.cs Main on the WinUI host stand-in) pointed at it.
# Console commands are read from standard input, e.g.: ./start.sh < stubs/WinUI/start.commands
set -euo pipefail
cd "$(dirname "$0")"
port=${OBRETO_PORT:-5080}
home=${OBRETO_HOME:-$HOME/.local/share/ObreTo}
mkdir -p "$home"
dotnet build ObreTo.sln -nologo -v quiet >/dev/null
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$port" </dev/null >"$home/server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
until grep -q "listening" "$home/server.log"; do sleep 0.2; done
OBRETO_HOME="$home" USERPROFILE="$home" OBRETO_BASE_URL="http://127.0.0.1:$port" \
    dotnet 002_ObreTo/bin/Debug/net10.0/ObreTo.dll
