/*
 * Plays the product installer: it records the install folder for the given product in the
 * registry, has ConfiguradorAmbiente save and then read back the environment, and passes each
 * component list (DLL, EXE, MSI, files) to the service the factory returns for that type name.
 * Each item's result is printed, and the exit code is 0 only when every step succeeded.
 */
using Beltaro.SP.RegistraComponentes.Core;
using Beltaro.SP.RegistraComponentes.Core.Factory;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;
using System.Collections.Generic;

namespace Beltaro.SP.RegistraComponentes.Exemplo
{
    /// <summary>
    /// Exemplo de uso da biblioteca no papel do programa instalador do service pack: configura o
    /// ambiente do produto e executa as ações de cada componente do ServicePackComponentes.json.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly two arguments are required, the product name and its install folder;
            // anything else prints usage and returns 1.
            if (args.Length != 2)
            {
                Console.WriteLine("Uso: Beltaro.SP.RegistraComponentes.Exemplo <produto (BeltaroPOS, BeltaroPOWS ou BeltaroB2C Manager)> <pasta de instalação do produto>");
                return 1;
            }

            // Como faz o instalador do produto: a pasta de instalação fica no registro.
            RegistryUtil.GravarChaveRegistry("Default directory", args[1], args[0]);

            var configurador = new ConfiguradorAmbiente(new Ambiente { ApplicationName = args[0] });
            var retorno = configurador.SetarConfiguracoesAmbiente();
            // The environment is read back only after a successful save, so a save failure's
            // messages reach the error print below.
            if (retorno.Resultado)
                retorno = configurador.RetornarAmbienteConfigurado();
            if (!retorno.Resultado)
            {
                Console.WriteLine("Erro: " + string.Join(Environment.NewLine, retorno.MensagemErro));
                return 1;
            }

            var fabrica = new ComponenteFactory();
            var componentes = retorno.Ambiente.Componentes;
            // The non-short-circuiting & runs every list even after an earlier one fails.
            bool sucesso = Executar(fabrica, "DllServices", componentes.DLL)
                & Executar(fabrica, "ExeServices", componentes.EXE)
                & Executar(fabrica, "MsiServices", componentes.MSI)
                & Executar(fabrica, "ArquivoServices", componentes.ARQUIVOS);
            return sucesso ? 0 : 1;
        }

        static bool Executar<T>(ComponenteFactory fabrica, string tipo, List<T> itens)
        {
            bool sucesso = true;
            var servico = fabrica.RetornarComponenteServicePack(tipo).ComponenteServicePack;
            // With dynamic, both ExecutarAcao and item.Nome bind at run time. A null list counts
            // as empty.
            foreach (dynamic item in itens ?? new List<T>())
            {
                var resultado = servico.ExecutarAcao(item);
                Console.WriteLine($"{item.Nome}: Resultado {resultado.Resultado} {string.Join(" ", resultado.MensagemErro ?? new List<string>())}");
                // One failed item makes the result false, but the remaining items still run.
                sucesso &= resultado.Resultado;
            }
            return sucesso;
        }
    }
}
