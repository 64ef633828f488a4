#!/usr/bin/env bash
# Command (a): setup (packages, MariaDB with db/schema.sql fresh, build), then the tests.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
bash scripts/setup.sh
dotnet test tests/Nyx.Tests/Nyx.Tests.csproj -nologo
