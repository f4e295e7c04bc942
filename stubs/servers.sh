#!/usr/bin/env bash
# Starts, on this machine, the stand-ins for the servers that can't be had: MariaDB for the remote database
# (schema: stubs/remote/schema.sql), vsftpd with TLS (a test CA made here and trusted by Mono) and an HTTP
# server for the update server, and Xvfb (display :99) for the windows. Run as root; running it again is harmless.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
ftp_root=${FDR_FTP_ROOT:-/srv/fdr-ftp}
http_root=${FDR_HTTP_ROOT:-/srv/fdr-http}
tls=/srv/fdr-tls

# The remote database
if ! mysqladmin ping >/dev/null 2>&1; then
    service mariadb start >/dev/null 2>&1 || (mysqld_safe >/dev/null 2>&1 &)
fi
for _ in $(seq 60); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
mysql <<'SQL'
CREATE DATABASE IF NOT EXISTS fdr CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'fdr'@'localhost' IDENTIFIED BY 'fdr';
CREATE USER IF NOT EXISTS 'fdr'@'127.0.0.1' IDENTIFIED BY 'fdr';
GRANT ALL ON fdr.* TO 'fdr'@'localhost';
GRANT ALL ON fdr.* TO 'fdr'@'127.0.0.1';
SQL
mysql fdr < "$here/remote/schema.sql"
mysql --default-character-set=utf8mb4 fdr < "$here/../src/conf/FaceDetectionRecognition/sql/EMPCARD_GG_RLSB.sql"

# The update server: FTPS (the account that the configuration names, its password given as a hash) and HTTP
mkdir -p "$tls" "$ftp_root" "$http_root" /var/run/vsftpd/empty
if [ ! -f "$tls/server.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=FDR test CA" \
        -keyout "$tls/ca.key" -out "$tls/ca.crt" 2>/dev/null
    openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout "$tls/server.key" -out "$tls/server.csr" 2>/dev/null
    printf 'subjectAltName=DNS:localhost\n' > "$tls/san.ext"
    openssl x509 -req -in "$tls/server.csr" -CA "$tls/ca.crt" -CAkey "$tls/ca.key" -CAcreateserial -days 3650 \
        -extfile "$tls/san.ext" -out "$tls/server.crt" 2>/dev/null
fi
cert-sync --quiet --user "$tls/ca.crt"
id fdrupd >/dev/null 2>&1 || useradd -M -d "$ftp_root" -s /bin/bash fdrupd
usermod -p '$6$fdrstandin$E2uHVD6UWa1FGk1lbkU2pxHoPeSjBYghhStmoRz9OcfRv7Pfr1MJwgt08wSkPhEnLbCqgGYvlCT7m9xbSo0SD.' fdrupd
cat > "$tls/vsftpd.conf" <<CONF
listen=YES
listen_address=127.0.0.1
listen_port=2121
background=YES
anonymous_enable=NO
local_enable=YES
write_enable=NO
local_root=$ftp_root
pasv_min_port=40000
pasv_max_port=40100
ssl_enable=YES
rsa_cert_file=$tls/server.crt
rsa_private_key_file=$tls/server.key
force_local_logins_ssl=YES
force_local_data_ssl=YES
require_ssl_reuse=NO
ssl_ciphers=HIGH
seccomp_sandbox=NO
secure_chroot_dir=/var/run/vsftpd/empty
pam_service_name=vsftpd
CONF
# (the servers get none of this script's output streams, so that a pipe from it ends when it does)
pgrep -f "vsftpd $tls/vsftpd.conf" >/dev/null || vsftpd "$tls/vsftpd.conf" >/dev/null 2>&1
if ! pgrep -f "http.server 8021" >/dev/null; then
    (cd "$http_root" && exec /usr/bin/python3 -m http.server 8021 --bind localhost) >/dev/null 2>&1 &
fi

# The display
pgrep -x Xvfb >/dev/null || (Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &)
sleep 1
