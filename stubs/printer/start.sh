#!/bin/sh
# Starts the printer stand-in (printer.py, a stand-in for the tube & label marker printer that
# cannot be had here) behind socat, which links one end of a pseudo-terminal as /dev/ttyUSB<n>
# (Mono's SerialPort.GetPortNames lists /dev/ttyUSB*). Runs in the background.
#   start.sh [n]        start on /dev/ttyUSB<n> (default 9)
#   start.sh stop [n]   stop it
# Pid, log and error-injection files: $PRINTER_RUN_DIR (default /tmp)/printer-ttyUSB<n>.{pid,log,error}.
# Write error bits into the .error file (e.g. `echo 2 > /tmp/printer-ttyUSB9.error`) to make the
# next printed label answer Reply_Printer_Error_Status; see printer.py.
set -e
cmd=start
if [ "$1" = stop ] || [ "$1" = start ]; then cmd=$1; shift; fi
n=${1:-9}
dev=/dev/ttyUSB$n
run=${PRINTER_RUN_DIR:-/tmp}/printer-ttyUSB$n
here=$(cd "$(dirname "$0")" && pwd)

running() { [ -f "$run.pid" ] && [ "$(cat "/proc/$(cat "$run.pid")/comm" 2>/dev/null)" = socat ] && [ -e "$dev" ]; }

if [ "$cmd" = stop ]; then
    if running; then
        kill "$(cat "$run.pid")"
        i=0; while running && [ $i -lt 50 ]; do sleep 0.1; i=$((i + 1)); done
    fi
    rm -f "$run.pid"
    [ -L "$dev" ] && rm -f "$dev"
    echo "printer stand-in on $dev stopped"
    exit 0
fi

if running; then echo "printer stand-in already running on $dev (pid $(cat "$run.pid"))"; exit 0; fi
# A link left by a stand-in that was killed (socat had no time to remove it) is taken over.
[ -L "$dev" ] && rm -f "$dev"
if [ -e "$dev" ]; then echo "$dev already exists; pass another number" >&2; exit 1; fi
command -v socat >/dev/null || { echo "socat is not installed (apt-get install socat)" >&2; exit 1; }

rm -f "$run.error"
socat "pty,link=$dev,raw,echo=0" "EXEC:python3 $here/printer.py --error-file $run.error" >"$run.log" 2>&1 &
echo $! >"$run.pid"
i=0; while [ ! -e "$dev" ] && [ $i -lt 50 ]; do sleep 0.1; i=$((i + 1)); done
if [ ! -e "$dev" ]; then echo "socat did not create $dev; see $run.log" >&2; exit 1; fi
echo "printer stand-in on $dev (pid $(cat "$run.pid"), log $run.log, error file $run.error)"
