#!/usr/bin/env bash
# Runs a command inside a private network and mount namespace whose /etc/hosts maps the game's server names
# to this machine, with the GameServer stand-in (stubs/GameServer) listening there. No traffic leaves the machine.
set -e
cd "$(dirname "$0")"
if [ -z "$IN_GAME_NET" ]; then exec env IN_GAME_NET=1 unshare -mn bash "$0" "$@"; fi
ip link set lo up
hosts=$(mktemp)
echo "127.0.0.1 localhost t-mob1.game.example assets.example cdn.example www.google.com google.com www.msftncsi.com" > "$hosts"
mount --bind "$hosts" /etc/hosts
serve() { dotnet ${GAME_SERVER_DLL:-stubs/GameServer/bin/Debug/net10.0/GameServer.dll} "http://*:80/" "$PWD/stubs/GameServer/assets" $GAME_SERVER_STATE >/dev/null & server=$!; }
serve
trap 'kill $server 2>/dev/null' EXIT
# .NET's HttpListener.Start may throw while many processes start at once (a race in its accept set-up): a stand-in that ended
# before it answered is started again.
until curl -s -o /dev/null http://t-mob1.game.example/_control; do kill -0 $server 2>/dev/null || serve; sleep 0.2; done
"$@"
