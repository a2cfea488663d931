#!/usr/bin/env bash
# Installs what is missing, builds, recreates the database, starts everything, runs the tests, stops what it started.
source "$(dirname "$0")/common.sh"
install_packages
build
start_database fresh
trap 'stop_site; service mariadb stop' EXIT
start_site
dotnet test "$ROOT/tests" -nologo
