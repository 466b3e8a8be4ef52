#!/usr/bin/env bash
# Starts the stand-in server, then the app (WinUI/Program.cs Main on the WinUI host stand-in) pointed at it.
# Console commands are read from standard input, e.g.: ./start.sh < stubs/WinUI/start.commands
set -euo pipefail
cd "$(dirname "$0")"
port=${OBRETO_PORT:-5080}
home=${OBRETO_HOME:-$HOME/.local/share/ObreTo}
mkdir -p "$home"
dotnet build ObreTo.sln -nologo -v quiet >/dev/null
# The server keeps its sessions (and their folders, favourites and play log) in a file beside the app's data.
server_dir=stubs/Server/bin/Debug/net10.0
dotnet $server_dir/Server.dll "$port" $server_dir/data.json "$home/server-state.json" </dev/null >"$home/server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
until grep -q "listening" "$home/server.log"; do sleep 0.2; done
OBRETO_HOME="$home" USERPROFILE="$home" OBRETO_BASE_URL="http://127.0.0.1:$port" \
    dotnet 002_ObreTo/bin/Debug/net10.0/ObreTo.dll
