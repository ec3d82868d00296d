using Beltaro.SP.RegistraComponentes.Core;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;
using System.IO;

namespace Beltaro.Testes
{
    /// <summary>
    /// Pasta de instalação de um produto feita para o teste, como o instalador do produto a deixa:
    /// o "Default directory" no registro, ServicePack\Modules\LINXPOS, ServicePack\MsiFile e
    /// UserPrograms, e o ServicePackComponentes.json ao lado do programa.
    /// </summary>
    public sealed class ServicePack : IDisposable
    {
        public static readonly string ArquivoJson = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServicePackComponentes.json");

        public string Pasta { get; } = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "LINXPOS");
        public ConfiguradorAmbiente Configurador { get; }

        public ServicePack(string json, string produto = "BeltaroPOS")
        {
            Directory.CreateDirectory(Path.Combine(Pasta, "ServicePack", "Modules", "LINXPOS"));
            Directory.CreateDirectory(Path.Combine(Pasta, "ServicePack", "MsiFile"));
            Directory.CreateDirectory(Path.Combine(Pasta, "UserPrograms"));
            File.WriteAllText(ArquivoJson, json);
            RegistryUtil.GravarChaveRegistry("Default directory", Pasta, produto);
            Configurador = new ConfiguradorAmbiente(new Ambiente { ApplicationName = produto });
        }

        /// <summary>Grava e lê de volta o ambiente, como o programa instalador faz.</summary>
        public Ambiente Configurar()
        {
            Assert(Configurador.SetarConfiguracoesAmbiente());
            return Assert(Configurador.RetornarAmbienteConfigurado()).Ambiente;
        }

        private static ConfiguradorAmbienteResult Assert(ConfiguradorAmbienteResult retorno)
        {
            Xunit.Assert.True(retorno.Resultado, string.Join(" ", retorno.MensagemErro ?? new System.Collections.Generic.List<string>()));
            return retorno;
        }

        public string Modules(string arquivo, string conteudo, string subpasta = "")
        {
            string caminho = Path.Combine(Pasta, "ServicePack", "Modules", subpasta, arquivo);
            File.WriteAllText(caminho, conteudo);
            return caminho;
        }

        /// <summary>O que a ação escreve no console.</summary>
        public static string Console(Action acao)
        {
            var original = System.Console.Out;
            var saida = new StringWriter();
            System.Console.SetOut(saida);
            try
            {
                acao();
            }
            finally
            {
                System.Console.SetOut(original);
            }
            return saida.ToString();
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(Pasta), true);
        }
    }
}
