#!/usr/bin/env bash
# Starts the game: the GameServer stand-in up, the host running PreGameScene and then the world.
set -e
cd "$(dirname "$0")"
dotnet build stubs/GameServer -v q -clp:NoSummary
dotnet build host -v q -clp:NoSummary
GAME_SERVER_STATE=${GAME_SERVER_STATE:-$HOME/.game-server-state.json} ./net.sh dotnet host/bin/Debug/net10.0/Host.dll "$@"
