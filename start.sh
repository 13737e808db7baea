#!/usr/bin/env bash
# Builds the module and serves it: nginx on 127.0.0.1:$PORT (default 8080) in front of
# fastcgi-mono-server4 on 127.0.0.1:$FASTCGI_PORT (default PORT+1000). `./start.sh stop` stops both.
set -euo pipefail
cd "$(dirname "$0")"
root=$PWD
PORT=${PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-$((PORT + 1000))}
run=$root/.run
mkdir -p "$run/tmp"

for pidfile in "$run/fastcgi.pid" "$run/nginx.pid"; do
	if [ -f "$pidfile" ]; then kill "$(cat "$pidfile")" 2>/dev/null || true; rm -f "$pidfile"; fi
done
[ "${1:-}" = stop ] && exit 0

dotnet build src/Welririx.CRM.csproj -nologo -v q

cat > "$run/nginx.conf" <<CONF
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
	access_log off;
	client_body_temp_path $run/tmp/body;
	fastcgi_temp_path $run/tmp/fastcgi;
	proxy_temp_path $run/tmp/proxy;
	uwsgi_temp_path $run/tmp/uwsgi;
	scgi_temp_path $run/tmp/scgi;
	server {
		listen 127.0.0.1:$PORT;
		root $root/src;
		index Default.aspx;
		location / {
			fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
			include /etc/nginx/fastcgi_params;
			fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
			fastcgi_param PATH_INFO "";
			fastcgi_index Default.aspx;
		}
	}
}
CONF

MONO_IOMAP=all nohup fastcgi-mono-server4 /applications=/:"$root/src" /socket=tcp:127.0.0.1:$FASTCGI_PORT \
	> "$run/fastcgi.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
nginx -c "$run/nginx.conf"

# The first request makes the database and compiles the markup; it takes a few seconds.
for i in $(seq 1 60); do
	if curl -fs -o /dev/null "http://127.0.0.1:$PORT/Default.aspx"; then break; fi
	sleep 1
done
echo "http://127.0.0.1:$PORT/Default.aspx"
