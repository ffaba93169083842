#!/usr/bin/env bash
# Starts the example site on http://127.0.0.1:PORT/ until stopped: builds the library, puts its DLLs
# into the site's bin/, then runs fastcgi-mono-server4 behind nginx.
# Usage: example/start.sh PORT [SITE_DIR]   (SITE_DIR defaults to this folder)
set -euo pipefail
port=${1:?usage: example/start.sh PORT [SITE_DIR]}
root=$(cd "$(dirname "$0")/.." && pwd)
site=$(cd "${2:-$root/example}" && pwd)
dotnet build "$root/src" -c Release --nologo -v q
mkdir -p "$site/bin"
cp "$root/src/bin/Release/net48/Dalravik.Web.dll" "$root/src/bin/Release/net48/NLog.dll" "$site/bin/"
state=$(mktemp -d)
cat > "$state/nginx.conf" <<CONF
daemon off;
user root;
pid $state/nginx.pid;
error_log $state/error.log;
events { }
http {
    access_log $state/access.log;
    client_body_temp_path $state/client_body;
    proxy_temp_path $state/proxy;
    fastcgi_temp_path $state/fastcgi;
    uwsgi_temp_path $state/uwsgi;
    scgi_temp_path $state/scgi;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            fastcgi_pass unix:$state/fastcgi.sock;
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
trap 'kill $fastcgi $web 2>/dev/null; rm -rf "$state"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=unix:"$state/fastcgi.sock" &
fastcgi=$!
nginx -c "$state/nginx.conf" &
web=$!
wait -n
