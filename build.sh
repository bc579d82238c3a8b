#!/usr/bin/env bash
# Builds everything (the battle library stand-in, then Program.sln); `build.sh test` also runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
if [ -f stubs/swfa_engine/build.sh ]; then bash stubs/swfa_engine/build.sh; fi
if [ -f tests/Program.Tests/Engine/build.sh ]; then bash tests/Program.Tests/Engine/build.sh; fi
dotnet build Program.sln -nologo -v q
if [ "${1:-}" = "test" ]; then
  log=$(mktemp)
  status=0
  dotnet test Program.sln --no-build -nologo -v q 2>&1 | tee "$log" || status=$?
  # One closing line for the whole run: "N passed, N failed".
  sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 \1/p' "$log" |
    awk '{p+=$1; f+=$2} END {printf "%d passed, %d failed\n", p, f}'
  rm -f "$log"
  exit $status
fi
