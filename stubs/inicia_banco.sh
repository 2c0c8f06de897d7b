#!/usr/bin/env bash
# Stand-in dos dois servidores MySQL do instalador: sobe o MariaDB do Debian em 127.0.0.1:3307 com a
# senha de root DB_ROOT_PASSWORD (dados e socket numa pasta temporária; nada a fazer se ele já
# responde) e carrega servidor.sql, o banco do servidor do fornecedor.
set -euo pipefail
aqui=$(cd "$(dirname "$0")" && pwd)
cliente=(--no-defaults --protocol=tcp -h127.0.0.1 -P3307 -uroot -pDB_ROOT_PASSWORD)

if ! mariadb-admin "${cliente[@]}" ping >/dev/null 2>&1; then
    pasta=$(mktemp -d)
    mariadb-install-db --no-defaults --user=root --datadir="$pasta/dados" >/dev/null
    mariadbd --no-defaults --user=root --datadir="$pasta/dados" --socket="$pasta/mysqld.sock" \
        --pid-file="$pasta/mysqld.pid" --log-error="$pasta/erro.log" \
        --bind-address=127.0.0.1 --port=3307 --skip-name-resolve >"$pasta/saida.log" 2>&1 &
    for i in $(seq 60); do
        mariadb-admin --no-defaults --socket="$pasta/mysqld.sock" -uroot ping >/dev/null 2>&1 && break
        sleep 1
    done
    mariadb --no-defaults --socket="$pasta/mysqld.sock" -uroot \
        -e "CREATE USER root@'127.0.0.1' IDENTIFIED BY 'DB_ROOT_PASSWORD'; GRANT ALL ON *.* TO root@'127.0.0.1' WITH GRANT OPTION;"
fi
mariadb "${cliente[@]}" < "$aqui/servidor.sql"
