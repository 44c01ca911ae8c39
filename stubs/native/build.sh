#!/bin/sh
# Builds the native stand-ins: libkernel32.so (kernel32's GetSystemPowerStatus / MoveFileEx for
# the program's DllImports) and libbrironixshim.so (the LD_PRELOAD shim).
# Usage: stubs/native/build.sh [output folder]   (default: stubs/native/out)
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here/out}
mkdir -p "$out"
gcc -shared -fPIC -O2 -Wall -o "$out/libkernel32.so" "$here/kernel32.c"
gcc -shared -fPIC -O2 -Wall -o "$out/libbrironixshim.so" "$here/shim.c" -ldl
echo "built $out/libkernel32.so $out/libbrironixshim.so"
