#!/usr/bin/env bash
# Start: builds everything, starts the MSA server stand-in on 127.0.0.1:5080 and runs the app on
# the device stand-in, reading device commands from standard input. The server stops when the
# device quits. DATA names the folder that keeps both data folders (the same folder = the same
# phone and server again).
set -euo pipefail
cd "$(dirname "$0")"
DATA="${DATA:-run-data}"
dotnet build SYDALIX.sln -nologo -v q -clp:ErrorsOnly >&2
mkdir -p "$DATA"
dotnet stubs/msa/bin/Debug/net10.0/MsaServer.dll --urls http://127.0.0.1:5080 --data "$DATA/msa" >"$DATA/msa.log" 2>&1 &
MSA=$!
trap 'kill $MSA 2>/dev/null || true' EXIT
for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/5080) 2>/dev/null && break; sleep 0.1; done
MSA_BASE_URI=http://127.0.0.1:5080/msa/ dotnet stubs/device/bin/Debug/net10.0/device.dll --data "$DATA/device"
