#!/usr/bin/env bash
# Builds the JaldeVik.dll stand-in (see JaldeVik.c) into the file named by $1: a Linux shared object with
# the decorated export names that the [DllImport] declarations ask for.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
out="$1"
mkdir -p "$(dirname "$out")"
gcc -shared -fPIC -O2 -s -Wall -Wno-unused-parameter -Wl,--hash-style=sysv -o "$out.tmp" "$here/JaldeVik.c"
python3 "$here/decorate.py" "$out.tmp"
mv "$out.tmp" "$out"
