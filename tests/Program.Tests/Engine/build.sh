#!/usr/bin/env bash
# Builds the engine tests' ARM library (enginetest.c) the same way stubs/swfa_engine/build.sh builds
# the battle library stand-in.
set -euo pipefail
cd "$(dirname "$0")"
arm-linux-gnueabi-gcc -march=armv7-a -mthumb -mfloat-abi=softfp -mfpu=vfpv3-d16 -fPIC -O2 -fno-tree-vectorize \
  -fno-builtin -Wall -shared -nostdlib -Wl,--hash-style=both -o enginetest.so enginetest.c -lgcc
