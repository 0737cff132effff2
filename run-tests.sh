#!/usr/bin/env bash
# Builds Framework.dll and runs its tests under Mono, with Xvfb and MariaDB started when they are not running.
set -u
cd "$(dirname "$0")"
. ./services.sh
trap stop_started EXIT
start_xvfb
start_mariadb || exit 1
dotnet test tests/Framework.Tests.csproj "$@"
