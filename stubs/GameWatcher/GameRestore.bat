#!/bin/sh
# Stand-in for the restore script C:\GameWatcher\GameRestore.bat that GameWatcher runs with the
# game's name: it records its argument in calls.log in the working folder and exits.
echo "GameRestore.bat $*" >> calls.log
