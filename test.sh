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
# A test that failed is run once more on its own (the game's real-time clock makes a loaded machine a source of stray
# failures); it counts as failed only if it fails again.
passed=0; failed=0
for g in "${!groups[@]}"; do
	p=$(grep -oE 'Passed: +[0-9]+' "$out/$g" | awk '{s+=$2} END {print s+0}'); passed=$((passed + p))
	names=$(grep -oE '^\s+Failed [A-Za-z0-9_.]+' "$out/$g" | awk '{print "FullyQualifiedName=" $2}' | paste -sd'|')
	[ -z "$names" ] && ! grep -q '^Passed!' "$out/$g" && { failed=$((failed + 1)); continue; }
	[ -z "$names" ] && continue
	echo "again: $names"
	./net.sh dotnet test "$dll" --filter "$names" > "$out/again$g" 2>&1 || true
	cat "$out/again$g"
	passed=$((passed + $(grep -oE 'Passed: +[0-9]+' "$out/again$g" | awk '{s+=$2} END {print s+0}')))
	f=$(grep -oE 'Failed: +[0-9]+' "$out/again$g" | awk '{s+=$2} END {print s+0}')
	grep -q '^Passed!\|^Failed!' "$out/again$g" || f=1
	failed=$((failed + f))
done
echo "tests: $passed passed, $failed failed"
[ "$failed" = 0 ]
