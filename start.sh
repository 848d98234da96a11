#!/bin/bash
# Serves the app at http://127.0.0.1:8080.
cd "$(dirname "$0")"
trap "kill 0" EXIT
dotnet build src -v q || exit 1
fastcgi-mono-server4 /applications=/:src/ /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c nginx.conf -e stderr -g 'daemon off;' &
wait
