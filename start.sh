#!/bin/bash
# Starts the server stand-in on 127.0.0.1:18080 (unless one already answers) and the program
# with every stand-in, under the current $DISPLAY. Run ./build.sh first.
cd "$(dirname "$0")/out"
export PATH="$PWD/../stubs:$PATH" MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all
if ! curl -s -o /dev/null http://127.0.0.1:18080/LearningCenter/; then
  (cd server && exec mono bin/Server.exe 18080 >> ../server.log 2>&1) &
  SERVER=$!
  trap 'kill $SERVER' EXIT
  for i in $(seq 50); do curl -s -o /dev/null http://127.0.0.1:18080/LearningCenter/ && break; sleep 0.2; done
fi
mono LearningCenter.exe "$@"
