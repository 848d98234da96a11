#!/bin/bash
# Serves the app at http://127.0.0.1:8080 and the assistant stand-in at 127.0.0.1:5005.
cd "$(dirname "$0")"
trap "kill 0" EXIT
dotnet build src -v q || exit 1
dotnet run --project stubs/Assistant -- --urls http://127.0.0.1:5005 --token dev-token &
fastcgi-mono-server4 /applications=/:src/ /socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c nginx.conf -e stderr -g 'daemon off;' &
wait
