#!/usr/bin/env bash
# ./run.sh start: builds, creates the database when missing, starts the stand-ins in stubs/ and the site
#                 (nginx on 127.0.0.1:8080 + fastcgi-mono-server4) until Ctrl-C.
# ./run.sh test:  the same on a fresh database with tests/rows.sql, then `dotnet test tests`.
set -e
cd "$(dirname "$0")"
mode=${1:-start}
db=src/App_Data/mall.db
mkdir -p .run
dotnet build src -nologo -v q
if [ "$mode" = test ]; then
    [ -f $db ] && mv $db .run/mall.db.kept
    sqlite3 $db < src/App_Data/schema.sql
    sqlite3 $db < tests/rows.sql
elif [ ! -f $db ]; then
    sqlite3 $db < src/App_Data/schema.sql
fi

pids=()
stop() {
    kill "${pids[@]}" 2>/dev/null || true
    wait
    if [ "$mode" = test ]; then
        rm -f $db
        if [ -f .run/mall.db.kept ]; then mv .run/mall.db.kept $db; fi
    fi
}
trap stop EXIT
trap 'exit 130' INT TERM
python3 stubs/wechat.py 2> .run/wechat.log & pids+=($!)
python3 stubs/kuaidi100.py 2> .run/kuaidi100.log & pids+=($!)
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 > .run/fastcgi.log 2>&1 & pids+=($!)
nginx -p "$PWD" -c nginx.conf -e .run/nginx-error.log & pids+=($!)

for i in $(seq 120); do
    curl -sf -o /dev/null -d '' http://127.0.0.1:8080/taltevan/OpenAPIV1.asmx/HelloWorld && break
    sleep 1
done
echo "site on http://127.0.0.1:8080/"
if [ "$mode" = test ]; then
    set +e
    dotnet test tests -nologo
    exit $?
fi
wait
