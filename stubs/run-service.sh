#!/usr/bin/env bash
# Starts what the built service needs from stubs/ (the database and the mail service stand-in, each
# unless it already runs), then the service in the foreground under mono-service, which stands in
# for the Service Control Manager. The mail service stand-in takes its address and credentials from
# the service's config and writes accepted mails to outbox/.
# Stop: kill $(cat /tmp/SendMailWinService.exe.lock)
set -e
cd "$(dirname "$0")/.."
bin=$PWD/src/bin/Debug/net48
setting() { sed -n "s/.*key=\"$1\" value=\"\([^\"]*\)\".*/\1/p" "$bin/SendMailWinService.exe.config"; }

bash stubs/start-db.sh

url=$(setting MailService_Url)
port=${url#*//*:}
if ! (exec 3<>/dev/tcp/127.0.0.1/${port%%/*}) 2>/dev/null; then
	mono stubs/MailServiceServer/bin/Debug/net48/MailServiceServer.exe "$url" "$(setting MailService_Username)" "$(setting MailService_Password)" outbox &
fi

exec mono-service --no-daemon -d:"$bin" "$bin/SendMailWinService.exe"
