#!/usr/bin/env bash
# Builds everything and runs all tests.
set -e
cd "$(dirname "$0")"
dotnet build tests/Game.Tests -v q -clp:NoSummary
dotnet test tests/Game.Tests --no-build
