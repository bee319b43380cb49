#!/usr/bin/env bash
# Builds both programs, the stand-ins and the tests, then runs every test against the stand-ins.
#   ./build.sh          build and test
#   ./build.sh build    build only
set -e
cd "$(dirname "$0")"
(cd src/MaintenanceTool && npm ci --silent --no-audit --no-fund)
(cd stubs/ssh-device && npm ci --silent --no-audit --no-fund)
dotnet build ParkingTools.sln -nologo -v q -clp:ErrorsOnly
[ "$1" = build ] && exit 0

stubs/standins.sh start
trap 'stubs/standins.sh stop' EXIT
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
status=0
# One X server for both runs: xvfb-run does not wait for its server to end, so a second one
# started right after could lose its display to the first one's clean-up.
export runner
xvfb-run -a -s "-screen 0 1280x1024x24" bash -c '
    status=0
    for name in ProductionTool MaintenanceTool; do
        (cd "tests/$name.Tests/bin/Debug/net48" && mono "$runner" "$name.Tests.dll" -parallel none -noshadow -xml result.xml) || status=1
    done
    exit $status' || status=1
python3 - tests/*/bin/Debug/net48/result.xml <<'PY'
import sys, xml.etree.ElementTree as ET
runs = [ET.parse(f).getroot().find("assembly") for f in sys.argv[1:]]
print("%d passed, %d failed" % (sum(int(a.get("passed")) for a in runs), sum(int(a.get("failed")) + int(a.get("errors", 0)) for a in runs)))
PY
exit $status
