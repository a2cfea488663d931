#!/usr/bin/env bash
# Installs what is missing, builds, and starts MariaDB, the stand-ins and the site.
source "$(dirname "$0")/common.sh"
install_packages
build
start_database
start_site
echo "The site: http://127.0.0.1:8080/"
echo "SMS outbox (OTPs and credentials): $SMS_OUTBOX"
