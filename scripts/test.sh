#!/usr/bin/env bash
# Builds the whole solution and runs every test project under Mono (WinForms tests under Xvfb).
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build SylaTra.sln -nologo -v q 2>&1 | grep -E "error|Build succeeded|Time Elapsed" | sort -u
bash scripts/start.sh --servers-only
# In CI the stand-in instances stop with the tests.
[ -n "${CI:-}" ] && trap 'kill $(cat /tmp/melletra-server-*.pid) 2>/dev/null || true' EXIT
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
dlls=$(ls tests/*/bin/Debug/net48/*.Tests.dll 2>/dev/null || true)
[ -n "$dlls" ] || { echo "no test assemblies"; exit 1; }
set +e
xvfb-run -a mono "$runner" $dlls -noshadow -parallel none 2>&1 | tee /tmp/sylatra-tests.log
rc=${PIPESTATUS[0]}
set -e
awk '/Total: /{gsub(",","");for(i=1;i<=NF;i++){if($i=="Total:")t+=$(i+1);if($i=="Failed:")f+=$(i+1);if($i=="Errors:")e+=$(i+1)}} END{print (t-f) " passed, " (f+e) " failed"}' /tmp/sylatra-tests.log | tail -1
exit $rc
