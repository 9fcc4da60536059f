#!/usr/bin/env bash
# Stops what start.sh started, by the process ids it recorded.
cd "$(dirname "$0")"
[ -f run/nginx/nginx.pid ] && kill "$(cat run/nginx/nginx.pid)" 2>/dev/null
[ -f run/fastcgi.pid ] && kill "$(cat run/fastcgi.pid)" 2>/dev/null
rm -f run/nginx/nginx.pid run/fastcgi.pid
exit 0
