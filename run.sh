#!/bin/bash
# Starts BriroNix under Mono with the stand-ins of stubs/ (see README.md), under Xvfb when
# there is no display.
cd "$(dirname "$0")"
dotnet build src -v q -nologo >/dev/null || exit 1
. stubs/env.sh
cd src/bin/Debug/net48
if [ -n "$DISPLAY" ]; then exec mono BriroNix.exe; fi
exec xvfb-run -a -s "-screen 0 1280x800x24" mono BriroNix.exe
