/*
 * Checks ConfiguradorAmbiente, ComponenteFactory and FileUtil against a temporary install folder
 * built by ServicePack. ConfiguradorAmbiente should write the environment and read it back with
 * its directories and the parsed component JSON, and should give a false result with a message
 * when the folder or the JSON is missing. ComponenteFactory should hand out one cached service per
 * exact type name, and FileUtil should map folder keywords in a component path to environment
 * directories. Each test calls Configurar first, because the factory and path lookups expect the
 * environment to be stored already. The using block deletes the temporary folder afterwards.
 */
using Beltaro.SP.RegistraComponentes.Core.Factory;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;
using System.IO;
using Xunit;

namespace Beltaro.Testes
{
    /// <summary>
    /// ConfiguradorAmbiente, ComponenteFactory e as pastas do FileUtil.
    /// </summary>
    public class AmbienteTestes
    {
        /// <summary>
        /// One component of each kind, a version of 2.5 and a DLL with two actions and registry
        /// data, so the round-trip test can check a field from every list. The verbatim string
        /// keeps each \\ as two characters, which JSON reads as a single backslash.
        /// </summary>
        private const string Json = @"{ ""Versao"": 2.5,
  ""DLL"": [ { ""Nome"": ""A.dll"", ""TipoRegistro"": ""REGASM"", ""CaminhoOrigem"": ""ServicePack\\LINXPOS"", ""CaminhoDestino"": ""LINXPOS"", ""Acao"": [ ""Copiar"", ""Registrar"" ], ""DadosRegistry"": { ""SubKey"": ""Sub"", ""Valor"": ""A"" } } ],
  ""EXE"": [ { ""Nome"": ""B.exe"", ""Acao"": [ ""Copiar"" ] } ],
  ""MSI"": [ { ""Nome"": ""C.msi"", ""Guid"": ""{C}"", ""Acao"": [ ""Instalar"" ] } ],
  ""ARQUIVOS"": [ { ""Nome"": ""D.txt"", ""Acao"": [ ""Deletar"" ] } ] }";

        /// <summary>
        /// The expected services folder and common-files tail differ per product. The third case
        /// expects UserPrograms instead of ServicePack, and a folder name without the product's
        /// second word.
        /// </summary>
        [Theory]
        [InlineData("BeltaroPOS", "ServicePack", @"\Beltaro Sistemas\BeltaroPOS")]
        [InlineData("BeltaroPOWS", "ServicePack", @"\Beltaro Sistemas\BeltaroPOWS")]
        [InlineData("BeltaroB2C Manager", "UserPrograms", @"\Beltaro Sistemas\BeltaroB2C")]
        public void GravaOAmbienteDoRegistroELeDeVoltaComOsComponentes(string produto, string servicePack, string commonFiles)
        {
            using (var sp = new ServicePack(Json, produto))
            {
                Ambiente ambiente = sp.Configurar();

                // Pasta is what the ServicePack constructor wrote as the registry "Default
                // directory", so both directories are derived from that registry value.
                Assert.Equal(Path.Combine(sp.Pasta, servicePack), ambiente.ServicePackDir);
                Assert.Equal(sp.Pasta, ambiente.BeltaroPosDir);
                // Only the tail is checked, which leaves the machine's common-files root out of
                // the assertion.
                Assert.EndsWith(commonFiles, ambiente.CommonFilesBeltaroPosDir);
                Assert.EndsWith(@"\Beltaro Sistemas\Shared", ambiente.CommonFilesSharedDir);
                // The raw JSON text is kept unchanged next to the parsed Componentes, and Versao,
                // Acao and DadosRegistry come back parsed.
                Assert.Equal(Json, ambiente.ServicePackJson);
                Assert.Equal(2.5, ambiente.Componentes.Versao);
                Assert.Equal(new[] { "Copiar", "Registrar" }, ambiente.Componentes.DLL[0].Acao);
                Assert.Equal("Sub", ambiente.Componentes.DLL[0].DadosRegistry.SubKey);
                Assert.Equal("B.exe", ambiente.Componentes.EXE[0].Nome);
                Assert.Equal("{C}", ambiente.Componentes.MSI[0].Guid);
                Assert.Equal("D.txt", ambiente.Componentes.ARQUIVOS[0].Nome);
            }
        }

        /// <summary>
        /// Configures first so that the folder and the JSON both exist, then removes them one at a
        /// time to reach each failure branch.
        /// </summary>
        [Fact]
        public void PastaOuJsonAusenteDaResultadoFalsoComAMensagem()
        {
            using (var sp = new ServicePack(Json))
            {
                sp.Configurar();
                // With ServicePack deleted, reading back fails on the directory check even though
                // the registry still points at Pasta.
                Directory.Delete(Path.Combine(sp.Pasta, "ServicePack"), true);

                var lido = sp.Configurador.RetornarAmbienteConfigurado();
                Assert.False(lido.Resultado);
                Assert.Contains($"O diretório: {Path.Combine(sp.Pasta, "ServicePack")} não existe", lido.MensagemErro[0]);

                // With the JSON file gone, writing the environment fails, and its message is
                // expected as the first entry of MensagemErro.
                File.Delete(ServicePack.ArquivoJson);
                var gravado = sp.Configurador.SetarConfiguracoesAmbiente();
                Assert.False(gravado.Resultado);
                Assert.StartsWith("O arquivo .json com as configurações dos componentes não foi encontrado", gravado.MensagemErro[0]);
            }
        }

        [Fact]
        public void FabricaDaUmServicoPorNomeERecusaNomeDesconhecido()
        {
            using (var sp = new ServicePack(Json))
            {
                sp.Configurar();
                var fabrica = new ComponenteFactory();

                var dll = fabrica.RetornarComponenteServicePack("DllServices");
                Assert.True(dll.Resultado);
                Assert.IsType<DllServices>(dll.ComponenteServicePack);
                Assert.Equal(sp.Pasta, dll.ComponenteServicePack.Ambiente.BeltaroPosDir);
                // A repeated name returns the same instance, so the factory caches one service per
                // type. The four distinct names below then give ObjectCount 4.
                Assert.Same(dll.ComponenteServicePack, fabrica.RetornarComponenteServicePack("DllServices").ComponenteServicePack);
                Assert.IsType<ArquivoServices>(fabrica.RetornarComponenteServicePack("ArquivoServices").ComponenteServicePack);
                Assert.IsType<ExeServices>(fabrica.RetornarComponenteServicePack("ExeServices").ComponenteServicePack);
                Assert.IsType<MsiServices>(fabrica.RetornarComponenteServicePack("MsiServices").ComponenteServicePack);
                Assert.Equal(4, fabrica.ObjectCount());

                // Lookup is case-sensitive: the lowercase name is refused with a null service and
                // a message that has no space after the colon.
                var desconhecido = fabrica.RetornarComponenteServicePack("dllservices");
                Assert.False(desconhecido.Resultado);
                Assert.Null(desconhecido.ComponenteServicePack);
                Assert.Equal("O Tipo de Objeto :dllservices não existe ou não foi encontrado.", desconhecido.MensagemErro[0]);
            }
        }

        [Fact]
        public void PalavrasDasPastasLevamAoDiretorioDoAmbiente()
        {
            using (var sp = new ServicePack(Json))
            {
                Ambiente ambiente = sp.Configurar();
                string modules = Path.Combine(ambiente.ServicePackDir, "Modules");

                // The keyword is matched regardless of case, and ServicePack plus a subfolder
                // resolves under ServicePackDir\Modules. The lowercase subfolder in the input
                // still yields the uppercase folder in the expected path.
                Assert.Equal(Path.Combine(ambiente.ServicePackDir, @"Modules\LINXPOS", "a.dll"), FileUtil.RetornarCaminhoCompletoComponente("a.dll", @"servicepack\linxpos", ambiente));
                // A UserPrograms prefix resolves exactly as a ServicePack prefix does.
                Assert.Equal(FileUtil.RetornarCaminhoCompletoComponente("a.dll", @"ServicePack\LINXPOS", ambiente), FileUtil.RetornarCaminhoCompletoComponente("a.dll", @"UserPrograms\LINXPOS", ambiente));
                // A bare ServicePack or UserPrograms keyword points at the Modules folder itself.
                Assert.Equal(Path.Combine(modules, "a.dll"), FileUtil.RetornarCaminhoCompletoComponente("a.dll", "ServicePack", ambiente));
                Assert.Equal(Path.Combine(modules, "a.dll"), FileUtil.RetornarCaminhoCompletoComponente("a.dll", "UserPrograms", ambiente));
                Assert.Equal(Path.Combine(ambiente.CommonFilesSharedDir, "a.dll"), FileUtil.RetornarCaminhoCompletoComponente("a.dll", "Shared", ambiente));
                Assert.Equal(Path.Combine(ambiente.CommonFilesBeltaroPosDir, "a.dll"), FileUtil.RetornarCaminhoCompletoComponente("a.dll", "LINXPOS", ambiente));
                // An unrecognised keyword returns the file name alone, with no directory in front.
                Assert.Equal("a.dll", FileUtil.RetornarCaminhoCompletoComponente("a.dll", "Outra", ambiente));
                // An empty path or a null file name throws ArgumentNullException instead of
                // returning a value.
                Assert.Throws<ArgumentNullException>(() => FileUtil.RetornarCaminhoCompletoComponente("a.dll", "", ambiente));
                Assert.Throws<ArgumentNullException>(() => FileUtil.RetornarCaminhoCompletoComponente(null, "Shared", ambiente));
            }
        }
    }
}
