#!/usr/bin/env bash
# Builds and starts the web app on http://127.0.0.1:8080/ : Debian's nginx in front of Debian's
# mono-fastcgi-server4 serving src/. Installs those packages first when they are missing.
set -e
cd "$(dirname "$0")/.."
missing=""
for package in mono-complete mono-fastcgi-server4 nginx; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
dotnet build src/Web.Framework.csproj
nginx -c "$PWD/host/nginx.conf"
trap 'nginx -c "$PWD/host/nginx.conf" -s stop' EXIT
fastcgi-mono-server4 /applications=/:"$PWD/src/" /socket=tcp:127.0.0.1:9000
