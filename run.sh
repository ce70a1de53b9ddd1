#!/usr/bin/env bash
# 构建并启动在线考试站点：bash run.sh [端口]（默认 8080），只监听 127.0.0.1。
# nginx-light 接收请求，经 FastCGI 交给 mono-fastcgi-server4。
# 环境变量：SITE=站点目录（默认 ./site），NO_BUILD=1 跳过构建。
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
port=${1:-${PORT:-8080}}
site=$(cd "${SITE:-$root/site}" && pwd)
bash "$root/scripts/setup.sh"
/usr/bin/python3 "$root/scripts/initdb.py" "$site"
fcgi=$(/usr/bin/python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1",0)); print(s.getsockname()[1])')
run=$(mktemp -d /tmp/examonline.XXXXXX)
chmod 755 "$run"  # nginx 以 root 启动时工作进程为 nobody：大于缓冲的请求体/应答要写入 $run 下的临时目录
cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  client_max_body_size 100m;
  server {
    listen 127.0.0.1:$port;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$fcgi;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
# 用自带配置运行 FastCGI 服务器：未处理的终结器异常（Linux 上没有 Jet，OleDbConnection 构造失败）不结束进程
cp /usr/lib/mono/4.5/fastcgi-mono-server4.exe "$run/"
cat > "$run/fastcgi-mono-server4.exe.config" <<CONF
<configuration>
  <dllmap dll="fpm_helper" target="libfpm_helper.so" />
  <runtime><legacyUnhandledExceptionPolicy enabled="1" /></runtime>
</configuration>
CONF
mono "$run/fastcgi-mono-server4.exe" /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi > "$run/fastcgi.log" 2>&1 &
fpid=$!
trap 'kill $fpid 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "站点：http://127.0.0.1:$port/index.aspx （后台登录 Admin_Login.aspx）"
nginx -c "$run/nginx.conf" &
wait $!
