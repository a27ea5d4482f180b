#!/usr/bin/env bash
# Builds the example and runs it under Mono, doing the host's part on the stand-ins. The example's
# output folder is the school system's installation folder; SIMS.ini in a SystemRoot folder of
# the script's own names it. Arguments go to the example, e.g. username=office password=sample.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null 2>&1; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel
fi

dotnet build example -nologo -v quiet >&2
folder="$PWD/example/bin/Debug/net48"
mkdir -p "$folder/SystemRoot"
printf 'simsdotnetdirectory=%s\n' "$folder" > "$folder/SystemRoot/SIMS.ini"
SystemRoot="$folder/SystemRoot" MONO_IOMAP=all exec mono "$folder/SIMSExtractorExample.exe" "$@"
