#!/bin/bash
# Builds everything, runs all tests under Mono and ends with "N passed, N failed".
set -o pipefail
cd "$(dirname "$0")/.."
dotnet build example/Example.csproj -nologo -v q -clp:ErrorsOnly || exit 1
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly || exit 1
runner=$(ls -d ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono "$runner" tests/bin/Debug/net48/Tests.dll -xml tests/bin/results.xml -parallel none
python3 - <<'P'
import xml.etree.ElementTree as E, sys
r = E.parse('tests/bin/results.xml').getroot().find('assembly')
p, f = int(r.get('passed')), int(r.get('failed')) + int(r.get('errors', 0))
print(f'{p} passed, {f} failed')
sys.exit(1 if f or p == 0 else 0)
P
