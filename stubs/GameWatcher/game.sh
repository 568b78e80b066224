#!/bin/sh
# Stand-in for the watched game: a process named Game (a copy of /bin/sh, since Mono names a
# process after its executable file) in the working folder, which writes the heartbeat
# C:\Rampage\Game\Game.run there (a plain file name on Linux) as the game does.
# Usage: game.sh healthy|hung|gone. healthy writes the heartbeat every 10 s when it is missing,
# hung runs on without writing it, gone exits at once. kill -USR1 <pid> turns healthy into hung.
cp /bin/sh ./Game
exec ./Game -c '
trap "mode=hung" USR1
mode=$1
[ "$mode" = gone ] && exit 0
while :; do
	if [ "$mode" = healthy ] && [ ! -e "$2" ]; then : > "$2"; echo "Game: heartbeat written"; fi
	sleep 10
done' Game "$1" 'C:\Rampage\Game\Game.run'
