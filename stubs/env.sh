# Sourced by .ci/test and run.sh: builds the native stand-ins, sets the environment the program
# needs under Mono (MONO_IOMAP, the LD_PRELOAD shim, libkernel32.so, cmd.exe on PATH) and starts
# the stand-ins of the maker's database and web server and of the printer (/dev/ttyUSB9).
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
sh "$stubs/native/build.sh" "$stubs/native/out" >/dev/null
export MONO_IOMAP=all
export LD_LIBRARY_PATH="$stubs/native/out${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export LD_PRELOAD="$stubs/native/out/libbrironixshim.so"
export PATH="$stubs/bin:$PATH"
sh "$stubs/db/start.sh" >/dev/null
sh "$stubs/web/start.sh" >/dev/null
sh "$stubs/printer/start.sh" >/dev/null
