#!/usr/bin/env bash
# The test command: builds both libraries and the tests, and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
xvfb-run -a dotnet test tests/Tests.csproj "$@"
