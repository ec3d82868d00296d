/*
 * Runs each service's ExecutarAcao on components set up in a temporary install folder and checks
 * the files and registry values left behind. The tests cover copying and deleting files, copies
 * that fail on locked files, assembly registration through RegAsm and regsvr32, and MSI install
 * and uninstall. Services come from a new ComponenteFactory on each call, and Configurar must have
 * stored the environment first. The commands run as external processes, so the tests prepare
 * files, executable bits, environment variables and PATH. Whatever process-wide setting they
 * change is restored in a finally block.
 */
using Beltaro.SP.RegistraComponentes.Core.Factory;
using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Beltaro.Testes
{
    /// <summary>
    /// ComponenteServices.ExecutarAcao sobre os componentes do ServicePackComponentes.json, com os
    /// serviços da ComponenteFactory e as substituições das ferramentas do Windows (stubs/).
    /// </summary>
    public class ComponentesTestes
    {
        /// <summary>
        /// Created once per test run, so the registry value this class reads sits in its own subkey
        /// under the product key.
        /// </summary>
        private static readonly string Sub = Guid.NewGuid().ToString();

        /// <summary>
        /// The doubled braces are literal braces in the interpolated verbatim string. acao is
        /// inserted as raw JSON array items, so callers pass already-quoted names such as "Copiar",
        /// "Registrar".
        /// </summary>
        private static string Dll(string tipoRegistro, string tipoInstalacao, string acao) =>
            $@"{{ ""Nome"": ""Beltaro.NFCe.FoxPro.dll"", ""TipoRegistro"": ""{tipoRegistro}"", ""TipoInstalacao"": ""{tipoInstalacao}"", ""CaminhoOrigem"": ""ServicePack"", ""CaminhoDestino"": ""ServicePack\\LINXPOS"", ""Acao"": [ {acao} ], ""DadosRegistry"": {{ ""SubKey"": ""{Sub}"", ""Valor"": ""NFCe"" }} }}";

        /// <summary>
        /// Takes the service without checking Resultado, so a mistyped name would surface later as
        /// a null reference.
        /// </summary>
        private static ComponenteServices Servico(string nome) => new ComponenteFactory().RetornarComponenteServicePack(nome).ComponenteServicePack;

        /// <summary>
        /// Returns null while the subkey is absent. Otherwise the tests expect .T. after a
        /// successful registration and .F. after a failed one.
        /// </summary>
        private static object Registrado() => Registry.CurrentUser.OpenSubKey(@"Software\Beltaro Sistemas\BeltaroPOS\" + Sub)?.GetValue("NFCe");

        /// <summary>
        /// Puts the error messages into the assertion text so that a failure shows its reason. A
        /// null MensagemErro counts as empty.
        /// </summary>
        private static void Sucesso(ComponenteServicePackResult resultado) =>
            Assert.True(resultado.Resultado, string.Join(" ", resultado.MensagemErro ?? new System.Collections.Generic.List<string>()));

        [Fact]
        public void CopiaParaDestinoVazioEExistenteEDeleta()
        {
            using (var sp = new ServicePack(@"{ ""ARQUIVOS"": [
                { ""Nome"": ""a.txt"", ""CaminhoOrigem"": ""ServicePack"", ""CaminhoDestino"": ""ServicePack\\LINXPOS"", ""Acao"": [ ""Copiar"" ] },
                { ""Nome"": ""a.txt"", ""CaminhoDestino"": ""ServicePack\\LINXPOS"", ""Acao"": [ ""Deletar"" ] },
                { ""Nome"": ""a.txt"", ""CaminhoDestino"": ""ServicePack\\LINXPOS"", ""Acao"": [ ""Mover"" ] } ] }"))
            {
                var arquivos = sp.Configurar().Componentes.ARQUIVOS;
                var servico = Servico("ArquivoServices");
                string destino = Path.Combine(sp.Pasta, "ServicePack", "Modules", "LINXPOS", "a.txt");

                // The source goes into ServicePack\Modules, which is where the ServicePack keyword
                // of CaminhoOrigem resolves.
                sp.Modules("a.txt", "versão 1");
                Sucesso(servico.ExecutarAcao(arquivos[0]));
                Assert.Equal("versão 1", File.ReadAllText(destino));

                // Copying over an existing destination must replace its content with the new
                // version.
                sp.Modules("a.txt", "versão 2");
                Sucesso(servico.ExecutarAcao(arquivos[0]));
                Assert.Equal("versão 2", File.ReadAllText(destino));

                Sucesso(servico.ExecutarAcao(arquivos[1]));
                Assert.False(File.Exists(destino));
                // Deleting a file that is already gone still counts as success.
                Sucesso(servico.ExecutarAcao(arquivos[1]));

                // Mover is not a known action, so the result is false and the message names the
                // action.
                var desconhecida = servico.ExecutarAcao(arquivos[2]);
                Assert.False(desconhecida.Resultado);
                Assert.Contains("Não foi possível executar a Acão : Mover", desconhecida.MensagemErro[0]);
            }
        }

        [Fact]
        public void CopiaQueFalhaInformaOMotivoEQuemUsaOArquivo()
        {
            using (var sp = new ServicePack(@"{ ""EXE"": [ { ""Nome"": ""b.exe"", ""CaminhoOrigem"": ""ServicePack"", ""CaminhoDestino"": ""ServicePack\\LINXPOS"", ""Acao"": [ ""Copiar"", ""Deletar"" ] },
                { ""Nome"": ""b.exe"", ""CaminhoOrigem"": ""ServicePack"", ""CaminhoDestino"": ""ServicePack\\LINXPOS"", ""Acao"": [ ""Copiar"" ] } ] }"))
            {
                var exes = sp.Configurar().Componentes.EXE;
                string origem = sp.Modules("b.exe", "novo");
                string destino = sp.Modules("b.exe", "antigo", "LINXPOS");

                // FileShare.None keeps the destination locked by this process while the service
                // runs. The copy therefore fails, and the message is expected to name the current
                // process as a user of the file.
                using (new FileStream(destino, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // A falha da cópia não se perde no resultado do Deletar que vem depois.
                    var resultado = Servico("ExeServices").ExecutarAcao(exes[0]);

                    Assert.False(resultado.Resultado);
                    Assert.StartsWith("Não foi possível executar a Acão devido ao seguinte erro: Não foi possível copiar o arquivo: b.exe devido ao seguinte erro: ", resultado.MensagemErro[0]);
                    Assert.Contains("Os seguintes processos estão usando o arquivo: ", resultado.MensagemErro[0]);
                    Assert.Contains("Nome do processo: " + Process.GetCurrentProcess().ProcessName, resultado.MensagemErro[0]);
                }

                // Uma cópia que não consegue ler a origem deixa o destino como estava.
                sp.Modules("b.exe", "antigo", "LINXPOS");
                // The destination was rewritten to antigo just above. Locking the source then
                // makes the copy fail while the destination keeps that known content.
                using (new FileStream(origem, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    Assert.False(Servico("ExeServices").ExecutarAcao(exes[1]).Resultado);
                }
                Assert.Equal("antigo", File.ReadAllText(destino));
            }
        }

        [Fact]
        public void RegAsmRegistraOAssemblyEGravaNoRegistro()
        {
            // The first DLL copies and registers with the codebase option; the second deletes and
            // then registers with no option.
            using (var sp = new ServicePack($@"{{ ""DLL"": [ {Dll("REGASM", "codebase", @"""Copiar"", ""Registrar""")}, {Dll("REGASM", "", @"""Deletar"", ""Registrar""")} ] }}"))
            {
                var dlls = sp.Configurar().Componentes.DLL;
                var servico = Servico("DllServices");

                // The test library's own assembly stands in for the DLL content, so RegAsm can
                // load it and count its exported types.
                File.Copy(typeof(Ambiente).Assembly.Location, Path.Combine(sp.Pasta, "ServicePack", "Modules", "Beltaro.NFCe.FoxPro.dll"));
                // The captured console output must hold both RegAsm's removal and registration
                // messages for a single Registrar run.
                string saida = ServicePack.Console(() => Sucesso(servico.ExecutarAcao(dlls[0])));
                Assert.Contains("removido(s) do registro com sucesso", saida);
                Assert.Contains("registrado(s) com sucesso", saida);
                Assert.Equal(".T.", Registrado());

                // Overwriting the DLL with text makes RegAsm fail to load it. The error reaches
                // MensagemErro, and the registry value becomes .F.
                sp.Modules("Beltaro.NFCe.FoxPro.dll", "não é um assembly");
                var falha = servico.ExecutarAcao(dlls[0]);
                Assert.False(falha.Resultado);
                Assert.Contains("RegAsm : erro", falha.MensagemErro[0]);
                Assert.Equal(".F.", Registrado());

                // Um comando que termina com erro sem escrever em stderr também falha.
                Assert.False(new ProcessHelp().ExecuteCommand("false").Resultado);

                // Deleting the subkey first lets the final check show that the second component
                // writes no value at all.
                Registry.CurrentUser.DeleteSubKey(@"Software\Beltaro Sistemas\BeltaroPOS\" + Sub);
                saida = ServicePack.Console(() => Sucesso(servico.ExecutarAcao(dlls[1])));
                // The console must not contain the output>> marker during this run.
                Assert.DoesNotContain("output>>", saida);
                Assert.Null(Registrado());
            }
        }

        [Fact]
        public void Regsvr32RegistraEDesRegistrarUsaRegAsmU()
        {
            // The regsvr32 component passes s as TipoInstalacao, which RegistrarComponente turns
            // into the /s option. The second component runs DesRegistrar only.
            using (var sp = new ServicePack($@"{{ ""DLL"": [ {Dll("REGSVR32", "s", @"""Copiar"", ""Registrar""")}, {Dll("REGASM", "", @"""DesRegistrar""")} ] }}"))
            {
                var dlls = sp.Configurar().Componentes.DLL;
                var servico = Servico("DllServices");
                File.Copy(typeof(Ambiente).Assembly.Location, Path.Combine(sp.Pasta, "ServicePack", "Modules", "Beltaro.NFCe.FoxPro.dll"));

                // The output must show /s, so the option reaches the regsvr32 command line.
                Assert.Contains("regsvr32: /s registro de", ServicePack.Console(() => Sucesso(servico.ExecutarAcao(dlls[0]))));
                Assert.Equal(".T.", Registrado());

                // DesRegistrar is expected to run RegAsm /u: only the removal message appears, and
                // no registration message.
                string saida = ServicePack.Console(() => Sucesso(servico.ExecutarAcao(dlls[1])));
                Assert.Contains("removido(s) do registro com sucesso", saida);
                Assert.DoesNotContain("registrado(s)", saida);

                // A file that is not PE makes regsvr32 fail with a not-an-executable message, and
                // the registry value becomes .F.
                sp.Modules("Beltaro.NFCe.FoxPro.dll", "não é um arquivo PE");
                var falha = servico.ExecutarAcao(dlls[0]);
                Assert.False(falha.Resultado);
                Assert.Contains("não é um arquivo executável do Windows", falha.MensagemErro[0]);
                Assert.Equal(".F.", Registrado());
            }
        }

        [Fact]
        public void MsiInstalaOPacoteEDesinstalaPeloGuid()
        {
            using (var sp = new ServicePack(@"{ ""MSI"": [ { ""Nome"": ""Pacote.msi"", ""Guid"": ""{1234-ABCD}"", ""Acao"": [ ""Instalar"", ""Desinstalar"" ] },
                { ""Nome"": ""Falho.msi"", ""Acao"": [ ""Instalar"" ] }, { ""Nome"": ""Ausente.msi"", ""Acao"": [ ""Instalar"" ] },
                { ""Nome"": ""Pacote.msi"", ""Guid"": ""{1234-ABCD}"", ""Acao"": [ ""Desinstalar"" ] } ] }"))
            {
                var msis = sp.Configurar().Componentes.MSI;
                var servico = Servico("MsiServices");
                string pacote = Path.Combine(sp.Pasta, "ServicePack", "MsiFile", "Pacote.msi");
                // Both packages are written as scripts, the first running msiexec.exe /i and the
                // second running false. After chmod +x they can be executed, and one of them exits
                // with an error.
                File.WriteAllText(pacote, "#!/usr/local/bin/msiexec.exe /i\n");
                string falho = Path.Combine(sp.Pasta, "ServicePack", "MsiFile", "Falho.msi");
                File.WriteAllText(falho, "#!/bin/false\n");
                Process.Start("chmod", $"+x \"{pacote}\" \"{falho}\"").WaitForExit();
                string log = Path.Combine(sp.Pasta, "msiexec.log");
                // The log path is passed through MSIEXEC_LOG and cleared in finally, so the
                // variable does not carry over into later runs.
                Environment.SetEnvironmentVariable("MSIEXEC_LOG", log);
                try
                {
                    Sucesso(servico.ExecutarAcao(msis[0]));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MSIEXEC_LOG", null);
                }

                // Install is logged with the package path and uninstall with the Guid, in the
                // order the actions were listed.
                Assert.Equal(new[] { $"msiexec: Instalando o pacote {pacote} (silencioso)", "msiexec: Removendo o produto {1234-ABCD} (silencioso)" }, File.ReadAllLines(log));

                // Falho.msi runs false and exits with an error; its name must appear in the
                // message.
                var falha = servico.ExecutarAcao(msis[1]);
                Assert.False(falha.Resultado);
                Assert.Contains("Falho.msi", falha.MensagemErro[0]);

                // O motivo de o pacote não poder ser executado vem depois de "erro:".
                Assert.Matches("erro: .", servico.ExecutarAcao(msis[2]).MensagemErro[0]);

                // With PATH set to the temporary folder, the uninstall command cannot be found. A
                // reason must still follow "erro:", and PATH is restored in finally.
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", sp.Pasta);
                try
                {
                    Assert.Matches("erro: .", servico.ExecutarAcao(msis[3]).MensagemErro[0]);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("PATH", path);
                }
            }
        }
    }
}
