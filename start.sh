#!/usr/bin/env bash
# Builds and starts one program with the stand-ins it needs (see README):
#   ./start.sh ProductionTool
#   ./start.sh MaintenanceTool
set -e
cd "$(dirname "$0")"
case "$1" in
    ProductionTool|MaintenanceTool) ;;
    *) echo "usage: $0 ProductionTool|MaintenanceTool" >&2; exit 2 ;;
esac
./build.sh build
stubs/standins.sh start
trap "$PWD/stubs/standins.sh stop" EXIT
export PATH="$PWD/stubs/Notepad:$PATH"
cd "src/$1/bin/Debug/net48"
if [ -n "$DISPLAY" ]; then
    mono "$1.exe"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$1.exe"
fi
