#!/usr/bin/env bash
# Builds AppDownloader and runs it against the stand-in patch server: once with FLUpdater.exe on it, once without.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$root/src" -nologo -v q || exit 1
work=$(mktemp -d)
mkdir -p "$work/srv/patches"
head -c 4096 /dev/urandom > "$work/srv/patches/FLUpdater.exe"
port=${PORT:-18765}
python3 "$root/stubs/patch-server.py" "$work/srv" "$port" 2>/dev/null &
server=$!
trap 'kill $server; rm -rf "$work"' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
passed=0
failed=0

# Runs the program in a new folder that holds the old updater, as a user would, and keeps what it prints in out.
run()
{
	mkdir "$work/$1" && cd "$work/$1" && echo old > FLUpdater.exe && http_proxy=http://127.0.0.1:$port "$root/src/bin/Debug/net10.0/AppDownloader" | tee out
}

result()
{
	if [ "$2" = 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAILED: $1"; fi
}

run update
grep -q "Aggiornamento effettuato con successo." out && cmp FLUpdater.exe "$work/srv/patches/FLUpdater.exe"
result update $?

rm "$work/srv/patches/FLUpdater.exe"
run failure
grep -q "Impossibile scaricare il file." out && grep -q "Uno o più files non sono stati caricati correttamente" out && ! grep -q "Aggiornamento effettuato" out && [ "$(cat FLUpdater.exe)" = old ]
result failure $?

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
