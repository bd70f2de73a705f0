#!/usr/bin/env bash
# Stand-in for the vendor's template download host (config.xml CRMWebServiceHost +
# CRMWebServiceDownloadPath): serves this folder over HTTP on 127.0.0.1, so 全部更新 fetches
# Template/{MaterialNumber}.xml from here. Usage: stubs/template_server/serve.sh [port, default 8765]
cd "$(dirname "$0")" && exec python3 -m http.server "${1:-8765}" --bind 127.0.0.1
