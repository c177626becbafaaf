#!/usr/bin/env bash
# Starts the game server stand-in, runs the player against it (arguments and standard input pass through to the player),
# and stops the server when the player ends.
# Settings: SERVER_PORT (default: a free port), SERVER_ARGS (extra server arguments, e.g. '--maintenance "Closed today"'),
# PLAYER_DATA_DIR (default: a fresh temporary folder).
root=$(dirname "$0")
bin=bin/Debug/net10.0
if [ ! -f "$root/stubs/Player/$bin/Player.dll" ] || [ ! -f "$root/stubs/GameServer/$bin/GameServer.dll" ]; then
	out=$(dotnet build "$root/Game.slnx" -v q -nologo 2>&1) || { echo "$out" >&2; exit 1; }
fi

port=${SERVER_PORT:-$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])' 2>/dev/null || echo 18080)}
eval "extra=($SERVER_ARGS)"
dotnet "$root/stubs/GameServer/$bin/GameServer.dll" "$port" "${extra[@]}" </dev/null &
server=$!
trap 'kill $server $player 2>/dev/null; wait 2>/dev/null' EXIT

# 待ち受けが始まるまで待つ
for i in $(seq 100); do
	(exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
	kill -0 $server 2>/dev/null || { echo "server did not start" >&2; exit 1; }
	sleep 0.1
done

data=${PLAYER_DATA_DIR:-$(mktemp -d)}
mkdir -p "$data"
echo "data folder: $data"
# 標準入力はそのまま渡す。シグナルで終わってもプレイヤーとサーバーを止める
http_proxy=http://127.0.0.1:$port PLAYER_DATA_DIR=$data dotnet "$root/stubs/Player/$bin/Player.dll" "$@" <&0 &
player=$!
wait $player
