#!/usr/bin/env bash
# Starts the Minevan Rentalin client against the local server (scripts/start-server.sh) with its App.config,
# under Xvfb when there is no display.
set -e
cd "$(dirname "$0")/.."
mkdir -p /tmp/minevan/client/log /tmp/minevan/client/cubes /tmp/minevan/client/cubesdata /tmp/minevan/client/index /tmp/minevan/client/images
dotnet build -v q -nologo Minevan.Rentalin.Client/Minevan.Rentalin.Client.csproj
cd Minevan.Rentalin.Client/bin/Debug/net48
export MONO_IOMAP=all
if [ -n "$DISPLAY" ]; then exec mono Minevan.Rentalin.Client.exe; fi
exec xvfb-run -a -s "-screen 0 1280x1024x24" mono Minevan.Rentalin.Client.exe
