#!/usr/bin/env bash
# Prepara a máquina (como root) para compilar, testar e executar as três partes:
# instala o Mono quando falta, instala as substituições das ferramentas do Windows (stubs/)
# onde a biblioteca as procura e cria as pastas Common Files que o instalador do produto
# cria no Windows. Pode ser executado quantas vezes for preciso.
set -euo pipefail
cd "$(dirname "$0")"

if ! dpkg -s mono-runtime mono-devel libmono-i18n4.0-all >/dev/null 2>&1; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-runtime mono-devel libmono-i18n4.0-all
fi

# Substituições das ferramentas do Windows (ver stubs/ e o README).
install -m 755 stubs/cmd.exe stubs/regsvr32.exe stubs/msiexec.exe /usr/local/bin/
gcc -O2 -shared -fPIC -o /usr/local/lib/librstrtmgr.so stubs/rstrtmgr.c
ldconfig
mkdir -p /usr/local/lib/beltaro-stubs
mcs -nologo -out:/usr/local/lib/beltaro-stubs/RegAsm.exe stubs/RegAsm.cs
# DllServices usa o diretório do runtime + "RegAsm.exe"; no Mono esse diretório é /usr/lib/mono/4.5,
# sem a barra final.
printf '#!/bin/sh\nexec mono /usr/local/lib/beltaro-stubs/RegAsm.exe "$@"\n' > /usr/lib/mono/4.5RegAsm.exe
chmod 755 /usr/lib/mono/4.5RegAsm.exe

# Pastas Common Files do produto: no Mono a pasta Common Files é "", e MONO_IOMAP=all leva
# "\Beltaro Sistemas\..." a "/Beltaro Sistemas/...".
mkdir -p "/Beltaro Sistemas/BeltaroPOS" "/Beltaro Sistemas/BeltaroPOWS" "/Beltaro Sistemas/BeltaroB2C" "/Beltaro Sistemas/Shared"
