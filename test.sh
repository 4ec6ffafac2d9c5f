#!/usr/bin/env bash
# Builds everything and runs all tests (inside the private network of net.sh).
set -e
cd "$(dirname "$0")"
dotnet build stubs/GameServer -v q -clp:NoSummary
dotnet build tests/Game.Tests -v q -clp:NoSummary
./net.sh dotnet test tests/Game.Tests --no-build
