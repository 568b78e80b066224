#!/bin/sh
# Starts the game here: builds, starts the game server stand-in on 127.0.0.1 and points the run at it
# through the http_proxy setting, then runs the host in a scratch folder with this terminal's input
# (a key name per line presses it, a number runs that many seconds). The server's requests.log and
# the game's files (Game.run, ForceReboot, UnityData/) stay in the scratch folder.
# Its arguments go on to the game (integrationtests=true, world=N, loop=true).
set -e
ROOT=$(cd "$(dirname "$0")/../.." && pwd)
dotnet build "$ROOT/Arcade.slnx" -nologo -v q > /dev/null
WORK=$(mktemp -d /tmp/dravatro.XXXXXX)
cd "$WORK"
PORT=${PORT:-8765}
mono "$ROOT/stubs/GameServer/bin/Debug/net48/GameServer.exe" "$PORT" requests.log > server.out &
SERVER=$!
trap 'kill $SERVER 2>/dev/null || true' EXIT INT TERM
echo "DRAVATRO in $WORK; game server stand-in on 127.0.0.1:$PORT" >&2
http_proxy=http://127.0.0.1:$PORT mono "$ROOT/002_DRAVATRO/Host/bin/Debug/net48/DravatroHost.exe" "$@"
