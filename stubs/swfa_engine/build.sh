#!/usr/bin/env bash
# Builds the battle library stand-in (swfa_engine.c) with Debian's gcc-arm-linux-gnueabi for the ABI
# SwfaEngine runs (ARMv7 Thumb-2, softfp, REL relocations, no DT_INIT) into the game's Resources.
set -euo pipefail
cd "$(dirname "$0")"
out=../../002_DraveLio/Assets/Resources/swfa_engine.bytes
mkdir -p "$(dirname "$out")"
arm-linux-gnueabi-gcc -march=armv7-a -mthumb -mfloat-abi=softfp -mfpu=vfpv3-d16 -fPIC -O2 -fno-tree-vectorize \
  -fno-builtin -Wall -shared -nostdlib -Wl,--hash-style=both -o "$out" swfa_engine.c -lgcc
