#!/usr/bin/env bash
# Builds, starts the program (start.sh), runs the tests (net48 xunit under Mono) against it, stops it.
set -euo pipefail
cd "$(dirname "$0")"
bash start.sh
trap 'bash stop.sh' EXIT
# The tests set registry values as the program reads them (Mono keeps the registry as files).
RENLATRA_URL=http://127.0.0.1:${PORT:-8080} MONO_REGISTRY_PATH=$(pwd)/run/registry dotnet test tests/RenlaTra.Tests
