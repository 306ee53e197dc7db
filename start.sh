#!/usr/bin/env bash
# Starts the service: builds it, creates run/callbiz.db if it is missing, starts rabbitmq-server
# (the message queues) and the stand-in server if they are not running (its process id goes to
# run/standin.pid), then the host.
set -e
cd "$(dirname "$0")"
export MONO_IOMAP=all
export MONO_MESSAGING_PROVIDER=Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ
dotnet build host/Host.csproj -nologo -v q
dotnet build stubs/StandIn/StandIn.csproj -nologo -v q
mkdir -p run/standin
[ -f run/callbiz.db ] || bash db/create.sh run/callbiz.db
if ! rabbitmqctl -q status >/dev/null 2>&1; then
    RABBITMQ_NODE_IP_ADDRESS=127.0.0.1 rabbitmq-server -detached
    for i in $(seq 60); do rabbitmqctl -q status >/dev/null 2>&1 && break; sleep 1; done
fi
if ! curl -s -o /dev/null http://127.0.0.1:18090/; then
    mono stubs/StandIn/bin/Debug/net48/StandIn.exe 18090 run/standin YOUR_MECKANO_API_TOKEN > run/standin.log 2>&1 &
    echo $! > run/standin.pid
fi
exec mono host/bin/Debug/net48/Host.exe
