#!/usr/bin/env bash
# The test command: starts the database and its stand-in (./start-db.sh), builds both libraries and the tests,
# and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
ENTERPRISE_CONNECTION=$(./start-db.sh)
export ENTERPRISE_CONNECTION
xvfb-run -a dotnet test tests/Tests.csproj "$@"
