#!/bin/sh
# Builds the Linux stand-in for the Windows Mobile device: libcoredll.so (for DllImport "coredll.dll")
# and wceload.exe. Usage: stubs/device/build.sh OUTDIR   (put the installer's exe in OUTDIR too)
set -e
if [ $# -ne 1 ]; then echo "usage: $0 OUTDIR" >&2; exit 2; fi
HERE=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
OUT=$(cd "$1" && pwd)

gcc -shared -fPIC -pthread -O2 -Wall -o "$OUT/libcoredll.so" "$HERE/coredll.c"
# The names Mono probes beside the exe for DllImport("coredll.dll") and DllImport("coredll.Dll").
ln -sf libcoredll.so "$OUT/libcoredll.dll.so"
ln -sf libcoredll.so "$OUT/libcoredll.Dll.so"

mcs -nologo -out:"$OUT/wceload.exe" -r:System.dll -r:System.Xml.dll "$HERE/wceload.cs"
