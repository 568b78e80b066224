#!/bin/sh
# Runs GameWatcher here with stand-ins, never the real machine commands: builds it, makes a scratch
# folder, puts this folder first on PATH (shutdown and reboot only record their call in calls.log),
# lays out the restore script stand-in, starts the game stand-in and runs the watcher under Mono and
# Xvfb. Usage: start.sh [healthy|hung|gone] [Delay seconds], default hung 5.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(cd "$HERE/../.." && pwd)
dotnet build "$ROOT/001_GameWatcher/GameWatcher.csproj" -nologo -v q
WORK=$(mktemp -d /tmp/gamewatcher.XXXXXX)
cd "$WORK"
# Mono's File.Exists takes C:\GameWatcher\GameRestore.bat as one file name in the working folder,
# while its Process.Start turns the backslashes into slashes, so the script is laid under both names.
mkdir -p C:/GameWatcher
cp "$HERE/GameRestore.bat" 'C:\GameWatcher\GameRestore.bat'
cp "$HERE/GameRestore.bat" C:/GameWatcher/GameRestore.bat
PATH="$HERE:$PATH"
export PATH
"$HERE/game.sh" "${1:-hung}" &
GAME=$!
trap 'kill $GAME 2>/dev/null || true' EXIT INT TERM
echo "GameWatcher in $WORK; game stand-in pid $GAME (kill -USR1 $GAME: hung, kill $GAME: gone)"
xvfb-run -a mono "$ROOT/001_GameWatcher/bin/Debug/net48/GameWatcher.exe" "Delay:${2:-5}"
echo "GameWatcher ended; calls.log:"
cat calls.log
