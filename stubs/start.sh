#!/bin/bash
# Starts the TeamCalendar Installer here, on Mono, with the stand-ins for the device and the
# vendor's servers. Builds what is not built, lays out the device folder (DEVICE_ROOT, with the
# device's registry in it), starts the server stand-in and stops it when the program ends.
# Started again after the program exits for a reboot, it keeps the device folder and the
# registry, so that the install resumes.
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
app=$root/src/bin/Debug/net48

dotnet build "$root/src/TeamCalendarInstaller.csproj" -nologo -v quiet
sh "$root/stubs/device/build.sh" "$app"
bash "$root/stubs/server/build.sh"

export DEVICE_ROOT=${DEVICE_ROOT:-$root/stubs/device/root}
export MONO_REGISTRY_PATH=${MONO_REGISTRY_PATH:-$DEVICE_ROOT/registry}
mkdir -p "$DEVICE_ROOT/Windows"
cp "$app/wceload.exe" "$DEVICE_ROOT/Windows/wceload.exe"
cp "$root/stubs/GlobalSettings.xml" "$app/GlobalSettings.xml"

python3 "$root/stubs/server/server.py" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do
	python3 -c 'import socket; socket.create_connection(("127.0.0.1", 8642), 1)' 2>/dev/null && break
	sleep 0.1
done

cd "$app"
mono TeamCalendarInstaller.exe
