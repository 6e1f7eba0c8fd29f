# Sourced by .ci/run: a Samba server for the SMB tests, smbd (445) and nmbd (137) on 127.0.0.1,
# with its own config and state under $SMB_DIR. Sourcing it again restarts its own daemons.
export SMB_HOST=127.0.0.1 SMB_USER=smbuser SMB_PASSWORD=smbpass SMB_SHARE=testshare SMB_SERVER_NAME=SFTESTSRV
SMB_DIR=${SMB_DIR:-/tmp/sharefolder-samba}
command -v smbd >/dev/null && command -v ip >/dev/null || { apt-get update -q && apt-get install -y -q samba iproute2; }
pids=
for f in "$SMB_DIR"/run/{smbd,nmbd,samba-dcerpcd}.pid; do
  p=$(cat "$f" 2>/dev/null) && grep -qx "$(basename "$f" .pid)" "/proc/$p/comm" 2>/dev/null && kill "$p" && pids="$pids $p"
done
for i in $(seq 50); do grep -qs '^State:\s*[^Z]' $(printf '/proc/%s/status ' $pids) || break; sleep 0.1; done
# nmbd serves only when it has a non-loopback IPv4 interface: a /32 address on lo gives it one, and
# its broadcasts to that address never leave the machine.
ip -4 addr show dev lo | grep -q 198.18.137.1/32 || ip addr add 198.18.137.1/32 dev lo
mkdir -p "$SMB_DIR"/{private,lock,state,cache,run,log,ncalrpc} "$SMB_DIR/share/folder"
id -u "$SMB_USER" >/dev/null 2>&1 || useradd -M -s /usr/sbin/nologin "$SMB_USER"
chown -R "$SMB_USER" "$SMB_DIR/share"
cat >"$SMB_DIR/smb.conf" <<CONF
[global]
  netbios name = $SMB_SERVER_NAME
  workgroup = WORKGROUP
  server role = standalone server
  interfaces = 127.0.0.1/8 198.18.137.1/32
  bind interfaces only = yes
  nbt client socket address = 127.0.0.1
  smb ports = 445
  private dir = $SMB_DIR/private
  lock directory = $SMB_DIR/lock
  state directory = $SMB_DIR/state
  cache directory = $SMB_DIR/cache
  pid directory = $SMB_DIR/run
  ncalrpc dir = $SMB_DIR/ncalrpc
  log file = $SMB_DIR/log/%m.log
  map to guest = never
  load printers = no
  printcap name = /dev/null
  disable spoolss = yes
[$SMB_SHARE]
  path = $SMB_DIR/share
  read only = no
CONF
printf '%s\n%s\n' "$SMB_PASSWORD" "$SMB_PASSWORD" | smbpasswd -c "$SMB_DIR/smb.conf" -a -s "$SMB_USER" >/dev/null
smbd -D -s "$SMB_DIR/smb.conf"
nmbd -D -s "$SMB_DIR/smb.conf"
for i in $(seq 30); do
  (echo >/dev/tcp/$SMB_HOST/445) 2>/dev/null &&
    nmblookup -s "$SMB_DIR/smb.conf" -A "$SMB_HOST" 2>/dev/null | grep -q "$SMB_SERVER_NAME" && break
  sleep 0.5
done
