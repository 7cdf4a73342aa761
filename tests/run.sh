#!/bin/bash
# Builds everything, then runs the tests inside network namespace arc0 (10.213.0.1 on bridge arcbr0):
# the tests start node 0 beside them there, and further nodes in namespaces of their own.
set -e
cd "$(dirname "$0")/.."
dotnet build Cluster.slnx
scripts/netns.sh del arc0
scripts/netns.sh add arc0 1 >/dev/null
ip netns attach arcroot $$
export ARC_ROOT_NS=arcroot
trap 'scripts/netns.sh del arc0; ip netns del arcroot' EXIT
ip netns exec arc0 dotnet test tests/Tests.csproj --no-build "$@"
