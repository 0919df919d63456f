#!/usr/bin/env bash
# Builds everything (program, stand-ins, tests) and runs the tests under Mono inside Xvfb.
cd "$(dirname "$0")"
export MONO_IOMAP=all
export ALSA_CONFIG_PATH="$PWD/stubs/alsa-null.conf"
# The program keeps its files under the home folder: the tests get one of their own.
TEST_HOME=$(mktemp -d)
# The test host opens the adapter's pty through the serial shim, as start.sh has the program do;
# the shim is built first, as the build would be handed the same environment.
dotnet build tests/TSA.Tests -nologo -v quiet &&
    xvfb-run -a -s "-screen 0 1280x800x24" dotnet test tests/TSA.Tests --no-build -e HOME="$TEST_HOME" \
    -e LD_PRELOAD="$PWD/tests/TSA.Tests/bin/Debug/net48/libserialshim.so" "$@"
rc=$?
rm -rf "$TEST_HOME"
exit $rc
