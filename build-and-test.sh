#!/usr/bin/env bash
# Installs what the build and the tests need, builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")"

missing=""
for package in mono-complete xvfb socat libgdiplus gcc; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    sudo=""
    [ "$(id -u)" -ne 0 ] && sudo=sudo
    $sudo apt-get update -q
    DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -q $missing
fi

gcc -shared -fPIC -o stubs/LoggerDevice/modemlines.so stubs/LoggerDevice/modemlines.c -ldl
dotnet build FlashLink.sln
LD_PRELOAD="$PWD/stubs/LoggerDevice/modemlines.so" xvfb-run -a dotnet test FlashLink.sln --no-build
