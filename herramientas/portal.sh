#!/usr/bin/env bash
# Portal de Empleo SYSADEX: instala lo que falta (paquetes de Debian; como root), compila y
#   pruebas  ejecuta las pruebas
#   consola  ejecuta el programa de consola contra una base de datos nueva
#   iniciar  inicia PostgreSQL, el servidor de correo y la aplicación web (http://127.0.0.1:8080/)
#   parar    para lo que inició "iniciar"
set -euo pipefail
RAIZ="$(cd "$(dirname "$0")/.." && pwd)"
EJECUCION="$RAIZ/.ejecucion"
WEB="$RAIZ/SYSADEX.PortalEmpleo.UI.Web"
PUERTO_SMTP=2525          # el mismo que system.net/mailSettings en Web.config
CORREO="$EJECUCION/correo" # cada correo enviado queda en $CORREO/new

instalar() {
    local paquetes="mono-complete postgresql nginx-light mono-fastcgi-server4 python3-aiosmtpd"
    if ! dpkg -s $paquetes >/dev/null 2>&1; then
        apt-get update
        DEBIAN_FRONTEND=noninteractive apt-get install -y $paquetes
    fi
}

base_datos() {
    local version
    version="$(ls /etc/postgresql | sort -n | tail -1)"
    pg_ctlcluster "$version" main start 2>/dev/null || true
    until pg_isready -h localhost -q; do sleep 1; done
    if ! su postgres -c "psql -tAc \"SELECT 1 FROM pg_roles WHERE rolname = 'sysadex'\"" | grep -q 1; then
        su postgres -c "psql -c \"CREATE ROLE sysadex LOGIN CREATEDB PASSWORD 'sysadex'\""
    fi
}

compilar() {
    dotnet build "$RAIZ/SYSADEX.PortalEmpleo.slnx"
}

parar() {
    [ -f "$EJECUCION/nginx.pid" ] && nginx -p "$EJECUCION/" -c "$RAIZ/herramientas/nginx.conf" -s stop 2>/dev/null || true
    for servicio in fastcgi correo; do
        [ -f "$EJECUCION/$servicio.pid" ] && kill "$(cat "$EJECUCION/$servicio.pid")" 2>/dev/null || true
        rm -f "$EJECUCION/$servicio.pid"
    done
}

case "${1:-}" in
    pruebas)
        instalar; base_datos; compilar
        dotnet test "$RAIZ/tests/SYSADEX.PortalEmpleo.Tests.csproj"
        ;;
    consola)
        instalar; base_datos; compilar
        su postgres -c "dropdb --if-exists --force sysadex_portalempleo"
        cd "$RAIZ/SYSADEX.PortalEmpleo.Dominio.Test/bin/Debug/net48"
        mono SYSADEX.PortalEmpleo.Dominio.Test.exe
        ;;
    iniciar)
        parar; instalar; base_datos; compilar
        mkdir -p "$EJECUCION"
        nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$PUERTO_SMTP -c aiosmtpd.handlers.Mailbox "$CORREO" > "$EJECUCION/correo.log" 2>&1 &
        echo $! > "$EJECUCION/correo.pid"
        cd "$WEB"
        nohup fastcgi-mono-server4 --socket=tcp:127.0.0.1:9000 --applications=/:"$WEB" > "$EJECUCION/fastcgi.log" 2>&1 &
        echo $! > "$EJECUCION/fastcgi.pid"
        nginx -p "$EJECUCION/" -c "$RAIZ/herramientas/nginx.conf"
        echo "Portal de Empleo en http://127.0.0.1:8080/ (correos en $CORREO/new)"
        ;;
    parar)
        parar
        ;;
    *)
        echo "uso: bash herramientas/portal.sh pruebas|consola|iniciar|parar" >&2
        exit 2
        ;;
esac
