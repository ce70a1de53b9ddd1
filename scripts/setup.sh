#!/usr/bin/env bash
# 安装站点所需的 Debian 软件包（缺少时），并构建到 site/bin。NO_BUILD=1 跳过构建。
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
pkgs="python3-pytest python3-requests mono-runtime mono-fastcgi-server4 nginx-light libsqlite3-0 libmono-i18n-cjk4.0-cil libmono-i18n-west4.0-cil libmono-system-web4.0-cil libmono-system-data4.0-cil"
missing=""
for p in $pkgs; do dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"; done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq --no-install-recommends $missing >/dev/null
fi
if [ "${NO_BUILD:-}" != "1" ]; then
  dotnet build "$root/ExamOnline.csproj" -nologo -v q -clp:ErrorsOnly
fi
