#!/bin/sh
# Stand-in for the maker's web server: plain python3 http.server serving stubs/web/root/ on
#   127.0.0.1:80   for http://www.vendor.example/service/...   (and www.vendor-cn.example)
#   127.0.0.1:8295 for http://files.vendor.example:8295/PROG/... (the code's rewrite when the OS
#                  version starts with "6."; root/PROG links to root/service)
# root/service holds what the code downloads: Manual<language>.pdf (Common.Check_and_DownloadManual;
# sizes in the Variable rows MANUALSIZE<n>), and files an update row in PROG (shipped empty) may
# name: Zenvorix-8295-010300.zip (the program's own build, src/bin/Debug/net48 if built, zipped
# here at each start under TubePrinter/ as the self-update unpacks it), Zenvorix-ET81-FW0137.bin
# and Zenvorix-ET81-BM0108.bin (stand-in firmware / bitmap images with the 128-byte header
# frm_Setup.FirmwareDownload.cs reads, for the printer stand-in's model ET81).
# Port 80 needs root. The host names are pointed at 127.0.0.1 in /etc/hosts if missing.
# Usage: start.sh        start (safe to run again)
#        start.sh stop   stop it
set -e
ROOT=$(cd "$(dirname "$0")" && pwd)/root
RUN=${BRIRONIX_WEB_DIR:-/var/tmp/brironix-web}
mkdir -p "$RUN"

BUILD=$ROOT/../../../src/bin/Debug/net48
if [ "$1" != stop ] && [ -f "$BUILD/BriroNix.exe" ]; then
  python3 - "$BUILD" "$ROOT/service/Zenvorix-8295-010300.zip" <<'PY'
import os, sys, zipfile
build, out = sys.argv[1:]
with zipfile.ZipFile(out + '.tmp', 'w', zipfile.ZIP_DEFLATED) as z:
    for d, _, files in os.walk(build):
        for f in files:
            z.write(os.path.join(d, f), os.path.join('TubePrinter', os.path.relpath(os.path.join(d, f), build)))
os.replace(out + '.tmp', out)
PY
fi

for port in 80 8295; do
  PIDF=$RUN/http-$port.pid
  if [ "$1" = stop ]; then
    [ -f "$PIDF" ] && kill "$(cat "$PIDF")" 2>/dev/null || true
    rm -f "$PIDF"
    continue
  fi
  if python3 -c "import socket; socket.create_connection(('127.0.0.1', $port), 1)" 2>/dev/null; then continue; fi
  setsid python3 -m http.server --bind 127.0.0.1 --directory "$ROOT" "$port" \
    </dev/null >"$RUN/http-$port.log" 2>&1 &
  echo $! >"$PIDF"
  i=0
  until python3 -c "import socket; socket.create_connection(('127.0.0.1', $port), 1)" 2>/dev/null; do
    i=$((i + 1))
    if [ $i -gt 20 ] || ! kill -0 "$(cat "$PIDF")" 2>/dev/null; then
      echo "web stand-in on port $port did not start, see $RUN/http-$port.log" >&2; exit 1
    fi
    sleep 0.25
  done
done
[ "$1" = stop ] && exit 0

for h in www.vendor.example www.vendor-cn.example files.vendor.example; do
  awk -v h="$h" '$1 == "127.0.0.1" { for (i = 2; i <= NF; i++) if ($i == h) f = 1 } END { exit !f }' /etc/hosts ||
    echo "127.0.0.1 $h" >>/etc/hosts
done
echo "web stand-in on 127.0.0.1:80 and :8295 serving $ROOT"
