#!/bin/bash
# Network namespaces for nodes on one machine: each is its own host (see README).
#   netns.sh add NAME [N]   make NAME; with N, a veth on bridge arcbr0 with address 10.213.0.N/24,
#                           else loopback only; the machine's host name resolves to that address there
#   netns.sh del NAME...    remove the namespaces (and the bridge once none is left on it)
set -e
# The bridge and the veths belong to the machine's own namespace: from a node's, ARC_ROOT_NS names it.
[ -z "$ARC_ROOT_NS" ] || [ "$(readlink /proc/self/ns/net)" = "$(nsenter --net=/run/netns/"$ARC_ROOT_NS" readlink /proc/self/ns/net)" ] || exec nsenter --net=/run/netns/"$ARC_ROOT_NS" "$0" "$@"
bridge=arcbr0
case "$1" in
add)
	name=$2
	ip netns add "$name"
	ip -n "$name" link set lo up
	addr=127.0.0.1
	if [ -n "$3" ]; then
		addr=10.213.0.$3
		ip link show "$bridge" >/dev/null 2>&1 || { ip link add "$bridge" type bridge; ip link set "$bridge" up; }
		ip link add "v-$name" type veth peer name eth0 netns "$name"
		ip link set "v-$name" master "$bridge" up
		ip -n "$name" addr add "$addr/24" dev eth0
		# A MAC fixed by the address, so that a namespace made again keeps the one its peers have cached.
		ip -n "$name" link set eth0 address "$(printf '02:00:0a:d5:00:%02x' "$3")" up
	fi
	mkdir -p "/etc/netns/$name"
	printf '127.0.0.1 localhost\n%s %s\n' "$addr" "$(hostname)" > "/etc/netns/$name/hosts"
	echo "$addr"
	;;
del)
	shift
	for name in "$@"; do
		ip netns del "$name" 2>/dev/null || true
		ip link del "v-$name" 2>/dev/null || true
		rm -rf "/etc/netns/$name"
	done
	if ip link show "$bridge" >/dev/null 2>&1 && [ -z "$(ip link show master "$bridge")" ]; then
		ip link del "$bridge"
	fi
	;;
*)
	echo "usage: $0 add NAME [N] | del NAME..." >&2
	exit 2
	;;
esac
