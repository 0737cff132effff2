#!/usr/bin/env bash
# Builds the example and serves it at http://127.0.0.1:8080/Default.aspx: fastcgi-mono-server4 runs the
# page, nginx stands in front of it. Xvfb and MariaDB are started when they are not running, schema.sql
# is loaded, and Ctrl-C stops what was started here.
set -u
cd "$(dirname "$0")"
here="$(pwd)"
. ../services.sh
trap stop_started EXIT
dotnet build Example.csproj || exit 1
start_xvfb
start_mariadb || exit 1
mariadb framework < schema.sql || exit 1

fastcgi-mono-server4 --applications=/:"$here" --socket=tcp:127.0.0.1:9000 &
STARTED_PIDS="$STARTED_PIDS $!"

conf=/tmp/framework-example-nginx.conf
cat > "$conf" <<NGINX
worker_processes 1;
pid /tmp/framework-example-nginx.pid;
error_log /tmp/framework-example-nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path /tmp/framework-example-nginx-body;
  fastcgi_temp_path /tmp/framework-example-nginx-fastcgi;
  server {
    listen 127.0.0.1:8080;
    root $here;
    location / {
      index Default.aspx;
      fastcgi_index Default.aspx;
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
NGINX
nginx -c "$conf" -g 'daemon off;' &
STARTED_PIDS="$STARTED_PIDS $!"

echo "Serving http://127.0.0.1:8080/Default.aspx (Ctrl-C stops)"
wait
