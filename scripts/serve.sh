#!/usr/bin/env bash
# Command (b): setup, then serves the site on http://127.0.0.1:8080 (fastcgi-mono-server4 behind nginx).
# NYX_PORT and NYX_FCGI_PORT choose other ports (default 8080 and 9000).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/setup.sh
mkdir -p .nginx
sed -e "s/8080/${NYX_PORT:-8080}/; s/9000/${NYX_FCGI_PORT:-9000}/" scripts/nginx.conf > .nginx/nginx.conf
fastcgi-mono-server4 --applications=/:"$PWD/src" --socket=tcp:127.0.0.1:"${NYX_FCGI_PORT:-9000}" &
exec nginx -p "$PWD/" -c .nginx/nginx.conf
