#!/usr/bin/env bash
# Builds if needed and starts the program here as in a CRM web site: nginx on 127.0.0.1:$PORT (8080
# by default) in front of fastcgi-mono-server4, with the applications / (the CRM server stand-in),
# /ReportServer (the report server stand-in), /ReportBuilder (the wizard), /RenlaTra/Common and
# /RenlaTra/ClickOnce. Everything it writes is under run/; bash stop.sh stops it.
set -euo pipefail
cd "$(dirname "$0")"
top=$(pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
run=$top/run
site=$run/site
bash stop.sh >/dev/null 2>&1 || true

mkdir -p "$run"
dotnet build RenlaTra.slnx -v q -nologo >"$run/build.log" 2>&1 || { cat "$run/build.log"; exit 1; }
out() { echo "$top/$1/bin/Debug/net48"; }

# The site, one folder an application.
rm -rf "$site" "$run/eventlog" "$run/addons"
mkdir -p "$site/bin" "$site/App_Data" "$site/ReportBuilder/bin" "$site/ReportServer/bin" \
         "$site/RenlaTra/Common/bin" "$site/RenlaTra/ClickOnce/_images" "$run/addons" "$run/eventlog" "$run/nginx/tmp"
cp "$(out stubs/CrmServer)"/*.dll "$site/bin/"
cp stubs/CrmServer/web.config "$site/"
cp stubs/CrmServer/App_Data/crm.xml "$site/App_Data/"
cp "$(out RenlaTra.ReportBuilder.UI)"/*.dll "$site/ReportBuilder/bin/"
cp RenlaTra.ReportBuilder.UI/web.config RenlaTra.ReportBuilder.UI/c360Icon.gif "$site/ReportBuilder/"
cp "$(out RenlaTra.AddOns.Common)"/*.dll "$site/RenlaTra/Common/bin/"
cp RenlaTra.AddOns.Common/web.config "$site/RenlaTra/Common/"
if [ -d stubs/ReportServer ]; then
  cp "$(out stubs/ReportServer)"/*.dll "$site/ReportServer/bin/"
  cp stubs/ReportServer/web.config "$site/ReportServer/"
fi
[ -d RenlaTra.AddOns.ClickOnce/_images ] && cp RenlaTra.AddOns.ClickOnce/_images/* "$site/RenlaTra/ClickOnce/_images/"

# The settings: Mono keeps HKEY_LOCAL_MACHINE as folders of values.xml under MONO_REGISTRY_PATH.
reg=$run/registry
rm -rf "$reg"
regset() { # key (lower case, slashes) then name=value pairs
  local dir="$reg/LocalMachine/$1"; shift
  mkdir -p "$dir"
  { echo "<values>"
    for pair in "$@"; do
      printf '<value name="%s" type="string">%s</value>\n' "${pair%%=*}" "${pair#*=}"
    done
    echo "</values>"; } >"$dir/values.xml"
}
url="http://127.0.0.1:$PORT"
regset software/microsoft/mscrm \
  "ServerUrl=$url/mscrmservices" "SQLRSServerURL=$url/ReportServer" \
  "database=Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=RenlaTra_MSCRM;Integrated Security=SSPI" \
  "metabase=Provider=SQLOLEDB;Data Source=127.0.0.1;Initial Catalog=MSCRM_CONFIG;Integrated Security=SSPI" \
  "CRM_Server_Version=${CRM_SERVER_VERSION:-4.0.7333.3}" "WebSite=/LM/W3SVC/1" "WebSitePath=$site"
regset software/renlatra/add-ons "InstallPath=$run/addons/"
regset software/renlatra/add-ons/clickonce "Preferences=0"

export MONO_REGISTRY_PATH=$reg MONO_EVENTLOG_TYPE=local:$run/eventlog MONO_IOMAP=all
apps="/:$site/,/ReportBuilder:$site/ReportBuilder/,/ReportServer:$site/ReportServer/"
apps="$apps,/RenlaTra/Common:$site/RenlaTra/Common/,/RenlaTra/ClickOnce:$site/RenlaTra/ClickOnce/"
nohup fastcgi-mono-server4 /applications="$apps" /socket=tcp:127.0.0.1:$FCGI_PORT >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"

cat >"$run/nginx/nginx.conf" <<CONF
user root;
worker_processes 1;
pid $run/nginx/nginx.pid;
error_log $run/nginx/error.log;
events { worker_connections 64; }
http {
  access_log $run/nginx/access.log;
  client_body_temp_path $run/nginx/tmp;
  fastcgi_temp_path $run/nginx/tmp;
  proxy_temp_path $run/nginx/tmp;
  uwsgi_temp_path $run/nginx/tmp;
  scgi_temp_path $run/nginx/tmp;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:$PORT;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$run/nginx/nginx.conf" -p "$run/nginx"

for _ in $(seq 1 60); do
  code=$(curl -s -o /dev/null -w "%{http_code}" "$url/ReportBuilder/WizardStep1.aspx" || true)
  if [ "$code" != 000 ] && [ "$code" != 502 ]; then echo "started on $url"; exit 0; fi
  sleep 1
done
echo "the web host did not answer; see $run/fastcgi.log"; exit 1
