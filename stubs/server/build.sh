#!/bin/bash
# Builds the demo CABs that server.py serves (from the sources in cab/, with mcs and gcab) into
# content/installer/downloads/WM2003/. Builds only what is missing or older than its sources.
set -e

here=$(cd "$(dirname "$0")" && pwd)
src=$here/cab
build=$here/build
out=$here/content/installer/downloads/WM2003
languages="en-us de-de"

# outdated TARGET SOURCE...: true when TARGET is missing or older than one of the SOURCEs
outdated() {
	local target=$1 s
	shift
	[ -e "$target" ] || return 0
	for s in "$@"; do
		[ "$s" -nt "$target" ] && return 0
	done
	return 1
}

# stage DIR FILE...: copies each FILE into DIR when newer; a *_setup.xml lands as _setup.xml
stage() {
	local dir=$1 f name
	shift
	mkdir -p "$dir"
	for f in "$@"; do
		name=$(basename "$f")
		case $name in *_setup.xml) name=_setup.xml ;; esac
		if outdated "$dir/$name" "$f"; then cp "$f" "$dir/$name"; fi
	done
}

# cab CABFILE DIR NAME...: packs the files NAME... of DIR into CABFILE when one is newer
cab() {
	local cabfile=$1 dir=$2
	shift 2
	if outdated "$cabfile" "${@/#/$dir/}"; then
		mkdir -p "$(dirname "$cabfile")"
		rm -f "$cabfile"
		(cd "$dir" && gcab -c -n "$cabfile" "$@")
		echo "built $cabfile"
	fi
}

mkdir -p "$build"

if outdated "$build/TeamCalendarRuntime.dll" "$src/TeamCalendarRuntime.cs"; then
	mcs -nologo -target:library -out:"$build/TeamCalendarRuntime.dll" "$src/TeamCalendarRuntime.cs"
fi
if outdated "$build/TeamCalendar.dll" "$src/TeamCalendar.cs"; then
	mcs -nologo -target:library -out:"$build/TeamCalendar.dll" "$src/TeamCalendar.cs"
fi

stage "$build/runtime" "$src/TeamCalendarRuntime_setup.xml" "$build/TeamCalendarRuntime.dll"
cab "$out/TeamCalendarRuntime.cab" "$build/runtime" _setup.xml TeamCalendarRuntime.dll

for lang in $languages; do
	define=
	[ "$lang" = de-de ] && define=-d:LANG_DE
	exe=$build/$lang/TeamCalendar.exe
	mkdir -p "$build/$lang"
	if outdated "$exe" "$src/TeamCalendarApp.cs"; then
		mcs -nologo -target:winexe $define -r:System.Windows.Forms.dll -r:System.Drawing.dll \
			-out:"$exe" "$src/TeamCalendarApp.cs"
	fi
	stage "$build/app-$lang" "$src/TeamCalendar_setup.xml" "$build/TeamCalendar.dll" "$exe"
	cab "$out/$lang/TeamCalendar.cab" "$build/app-$lang" _setup.xml TeamCalendar.dll TeamCalendar.exe
done
