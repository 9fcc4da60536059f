#!/usr/bin/env bash
# Builds and runs the tests (net48 xunit under Mono).
set -euo pipefail
cd "$(dirname "$0")"
dotnet test tests/RenlaTra.Tests
