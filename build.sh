#!/usr/bin/env bash
# Builds the three parts, the stand-ins in stubs/ and the tests into out/.
#   bash build.sh        build only
#   bash build.sh test   build, then run every test assembly under Mono inside Xvfb, one at a time
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p out
for c in stubs/*.c; do
  gcc -shared -fPIC -O2 -o "out/lib$(basename "$c" .c).so" "$c" -lpthread
done
for p in stubs/*/*.csproj 00*_TELVATIX/00*_TELVATIX.csproj 00*_TELVATIX/tests/*.csproj; do
  dotnet build "$p" -nologo -v q -clp:NoSummary
done
[ "${1:-}" = test ] || exit 0
runner=$(ls "$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
passed=0 failed=0
for t in out/*.Tests.dll; do
  log=$(mktemp)
  set +e
  xvfb-run -a mono "$runner" "$t" -parallel none -noappdomain -noshadow 2>&1 | tee "$log"
  set -e
  # xunit's own summary line: "   <name>  Total: N, Errors: E, Failed: F, Skipped: S, Time: ..."
  line=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+' "$log" | tail -1 || true)
  rm -f "$log"
  if [ -z "$line" ]; then
    echo "$t: no summary, counted as failed"; failed=$((failed + 1)); continue
  fi
  total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
  errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
  fails=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line")
  skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
  passed=$((passed + total - fails - skipped))
  failed=$((failed + fails + errors))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
