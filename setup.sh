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
