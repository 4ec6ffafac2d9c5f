#!/usr/bin/env bash
# Builds everything and runs all tests: the test classes in four groups at once, each group in its own private network
# (net.sh) with its own GameServer stand-in, since the game's clock runs in real time.
set -e
cd "$(dirname "$0")"
dotnet build stubs/GameServer -v q -clp:NoSummary
dotnet build tests/Game.Tests -v q -clp:NoSummary
dll=tests/Game.Tests/bin/Debug/net10.0/Game.Tests.dll
out=$(mktemp -d)
i=0
for f in tests/Game.Tests/*Tests.cs; do
	c=$(basename "$f" .cs); g=$((i++ % 4)); groups[$g]="${groups[$g]}${groups[$g]:+|}FullyQualifiedName~$c."
done
for g in "${!groups[@]}"; do ./net.sh dotnet test "$dll" --filter "${groups[$g]}" > "$out/$g" 2>&1 & done
wait
cat "$out"/*
passed=$(grep -hoE 'Passed: +[0-9]+' "$out"/* | awk '{s+=$2} END {print s+0}')
failed=$(grep -hoE 'Failed: +[0-9]+' "$out"/* | awk '{s+=$2} END {print s+0}')
echo "tests: $passed passed, $failed failed"
[ "$failed" = 0 ] && [ "$(cat "$out"/* | grep -c '^Passed!')" = "${#groups[@]}" ]
