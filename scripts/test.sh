#!/usr/bin/env bash
# 安装所需软件包、构建站点，然后运行 tests/ 下的全部测试（每个测试模块启动自己的站点）。
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/setup.sh"
cd "$root"
/usr/bin/python3 -m pytest -q tests "$@"
