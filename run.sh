#!/usr/bin/env bash
# Starts one edition of the site on 127.0.0.1:PORT: nginx in front of fastcgi-mono-server4.
# Usage: ./run.sh 001|003 PORT [WEB_ROOT]   (WEB_ROOT defaults to the edition's own; tests pass a copy)
# Creates the database file from the edition's schema.sql when it is missing. Ctrl-C or TERM stops both processes.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
part=${1:?001 or 003}; port=${2:?port}
case "$part" in
  001) dir=$here/001_gardavo; root=${3:-$dir/src} ;;
  003) dir=$here/003_gardavo; root=${3:-$dir/src/gardavo} ;;
  *) echo "unknown edition $part" >&2; exit 2 ;;
esac
root=$(cd "$root" && pwd)
[ -f "$root/bin/gardavo.dll" ] || dotnet build "$dir/gardavo.csproj" -v q

# The database file the web.config names: SqlConn relative to the root, or |DataDirectory| under App_Data.
conn=$(sed -n 's/.*key="SqlConn" value="\([^"]*\)".*/\1/p' "$root/web.config")
case "$conn" in
  *'|DataDirectory|'*) db=$root/App_Data/$(echo "$conn" | sed 's/.*|DataDirectory|\([^;]*\).*/\1/') ;;
  *) db=$root/$conn ;;
esac
if [ ! -f "$db" ]; then mkdir -p "$(dirname "$db")"; (cd "$here" && sqlite3 "$db" < "$dir/schema.sql"); fi

run=$(mktemp -d /tmp/gardavo-run.XXXXXX)
cat > "$run/nginx.conf" <<CONF
user $(id -un);
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events { worker_connections 64; }
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$port;
    root $root;
    charset utf-8;
    index index.aspx;
    location ~* \.(aspx|ascx|asax|asmx|axd|config|cs)\$ {
      fastcgi_pass unix:$run/fcgi.sock;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
cd "$root"
TMPDIR="$run" MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$root" /socket=unix:"$run/fcgi.sock" > "$run/mono.log" 2>&1 &
mono_pid=$!
nginx -c "$run/nginx.conf" &
nginx_pid=$!
trap 'kill $nginx_pid $mono_pid 2>/dev/null; wait; rm -rf "$run"' EXIT INT TERM
echo "gardavo $part on http://127.0.0.1:$port/ (root $root)"
wait -n
