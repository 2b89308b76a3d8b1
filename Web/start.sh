#!/usr/bin/env bash
# Starts the web site: the SQL Server stand-in (with PostgreSQL), then Mono's ASP.NET through
# fastcgi-mono-server4 behind nginx, at http://127.0.0.1:${WEB_PORT:-8080}/.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
"$here/../stubs/SqlServer/start.sh"
dotnet build -v q -nologo "$here/Web.csproj" >/dev/null
cp -r "$here/Images" "$here/Style" "$here/bin/site/"
# The code names the images folder both as Images and as images.
ln -sfn Images "$here/bin/site/images"
run="${WEB_RUN:-/tmp/torbeto-web}"
mkdir -p "$run" "$here/bin/site/scripts"
# TorbetoPage looks for a page's script by its path in lower case, as on Windows: the site is served
# from a lower-case path, and each script stands under its own name and in lower case.
for f in "$here/Scripts/"*; do n="$(basename "$f")"; cp "$f" "$here/bin/site/scripts/$n"; cp "$f" "$here/bin/site/scripts/${n,,}"; done
ln -sfn "$here/bin/site" "$run/site"
site="$run/site"
port="${WEB_PORT:-8080}" fastcgi="${WEB_FASTCGI_PORT:-9000}"
if ! (exec 3<>"/dev/tcp/127.0.0.1/$fastcgi") 2>/dev/null; then
    MONO_IOMAP=all nohup fastcgi-mono-server4 "/applications=/:$site" "/socket=tcp:127.0.0.1:$fastcgi" > "$run/fastcgi.log" 2>&1 &
    for i in $(seq 1 30); do (exec 3<>"/dev/tcp/127.0.0.1/$fastcgi") 2>/dev/null && break; sleep 1; done
fi
sed -e "s|@RUN@|$run|g" -e "s|@SITE@|$site|g" -e "s|@PORT@|$port|g" -e "s|@FASTCGI@|$fastcgi|g" "$here/nginx.conf" > "$run/nginx.conf"
if [ -f "$run/nginx.pid" ] && kill -0 "$(cat "$run/nginx.pid")" 2>/dev/null; then nginx -c "$run/nginx.conf" -s reload; else nginx -c "$run/nginx.conf"; fi
echo "Web site at http://127.0.0.1:$port/ (logs in $run)"
