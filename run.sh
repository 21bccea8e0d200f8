#!/usr/bin/env bash
# Starts the program as a user does, against the stand-in server (stubs/server): build first (see README).
set -eu
root=$(cd "$(dirname "$0")" && pwd)
port=${STUB_SERVER_PORT:-8099}
log=$(mktemp)
python3 "$root/stubs/server/server.py" "$port" >"$log" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do grep -q '^certificate: ' "$log" && break; sleep 0.2; done
# Mono's own certificate store, kept apart so that only this server's certificate is trusted for its names.
export XDG_CONFIG_HOME="$root/stubs/server/config"
cert-sync --quiet --user "$(sed -n 's/^certificate: //p' "$log")" >/dev/null
export http_proxy=http://127.0.0.1:$port https_proxy=http://127.0.0.1:$port MONO_IOMAP=all
cd "$root/build"
if [ -n "${DISPLAY:-}" ]; then mono Twaddle.exe; else xvfb-run -a mono Twaddle.exe; fi
