/*
 * Runs the two console programs in process by calling their non-public static Main through
 * reflection and capturing what they print. Each test gets a fresh temporary folder, which Dispose
 * removes. The gzip program is checked for a round trip of accented text through a base64 file and
 * for its error messages. The XML validator is checked for empty output on a valid document, one
 * error with line and position per problem, and no output file when an input is missing.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

// Os testes dividem o console, o registro, o .config da biblioteca e o log: um de cada vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Beltaro.Testes
{
    /// <summary>
    /// Os dois programas de console, chamados pelo próprio Main, como na linha de comando.
    /// </summary>
    public class ProgramasTestes : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string pasta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(pasta, true);
        }

        private static string Executar(string assembly, string tipo, params string[] args)
        {
            // Main is looked up as static and non-public only. Any exception it throws comes back
            // wrapped by Invoke.
            return ServicePack.Console(() => Assembly.Load(assembly).GetType(tipo).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args }));
        }

        private static string Gzip(params string[] args) => Executar("CodeDecoderGzip", "CodeDecoderGzip.Program", args);

        private static string ValidaXml(params string[] args) => Executar("Beltaro.Erp.ValidaXml", "Beltaro.Erp.ValidaXml.Program", args);

        /// <summary>
        /// Writes the file only when conteudo is given, so the returned path can also name a file
        /// the program is expected to create.
        /// </summary>
        private string Arquivo(string nome, string conteudo = null)
        {
            string caminho = Path.Combine(pasta, nome);
            if (conteudo != null)
                File.WriteAllText(caminho, conteudo);
            return caminho;
        }

        [Fact]
        public void CompactarEDescompactarDevolveOTexto()
        {
            string texto = "<NFe>ação é único</NFe>";
            string entrada = Arquivo("nota.xml", texto), compactado = Arquivo("nota.b64"), saida = Arquivo("volta.xml");

            // The third argument chooses compression; FALSE below shows it is accepted regardless
            // of case.
            Assert.Contains("de compactação realizada com sucesso", Gzip(entrada, compactado, "true"));
            // This throws if the compressed file is not valid base64, which makes the line itself
            // the check.
            Convert.FromBase64String(File.ReadAllText(compactado));
            Assert.Contains("de descompactação realizada com sucesso", Gzip(compactado, saida, "FALSE"));
            Assert.Equal(texto, File.ReadAllText(saida));
        }

        [Fact]
        public void GzipInformaBase64InvalidoEArgumentosErrados()
        {
            Assert.Contains("Erro ao processar o arquivo: ", Gzip(Arquivo("ruim.b64", "isto não é base64!"), Arquivo("saida.txt"), "false"));
            // A failed decode must not leave an output file behind.
            Assert.False(File.Exists(Arquivo("saida.txt")));
            // Two arguments instead of three print the usage text.
            Assert.StartsWith("Uso: CodeDecoderGzip", Gzip("a", "b"));
        }

        private const string Esquema = @"<?xml version=""1.0"" encoding=""utf-8""?>
<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"" xmlns=""http://www.portalfiscal.inf.br/nfe"" targetNamespace=""http://www.portalfiscal.inf.br/nfe"" elementFormDefault=""qualified"">
  <xs:element name=""NFe"">
    <xs:complexType>
      <xs:sequence>
        <xs:element name=""cNF"" type=""xs:int"" />
        <xs:element name=""xNome"" type=""xs:string"" />
      </xs:sequence>
    </xs:complexType>
  </xs:element>
</xs:schema>";

        [Fact]
        public void XmlValidoGeraSaidaVazia()
        {
            string xml = Arquivo("nota.xml", @"<NFe xmlns=""http://www.portalfiscal.inf.br/nfe""><cNF>123</cNF><xNome>Loja</xNome></NFe>");
            string saida = Arquivo("erros.txt");

            ValidaXml(xml, Arquivo("nfe.xsd", Esquema), saida);

            // A valid document still creates the output file, only empty.
            Assert.Equal("", File.ReadAllText(saida));
        }

        [Fact]
        public void XmlInvalidoListaCadaErroComLinhaEPosicao()
        {
            string xml = Arquivo("nota.xml", "<NFe xmlns=\"http://www.portalfiscal.inf.br/nfe\">\n  <cNF>abc</cNF>\n  <outro/>\n</NFe>");
            string saida = Arquivo("erros.txt");

            Assert.Contains("Erros de validação salvos em", ValidaXml(xml, Arquivo("nfe.xsd", Esquema), saida));

            string erros = File.ReadAllText(saida);
            // Splitting on the prefix and subtracting one counts the errors. Here that is two: the
            // non-integer cNF and the unexpected element.
            Assert.Equal(2, erros.Split(new[] { "Erro de validação: " }, StringSplitOptions.None).Length - 1);
            Assert.Contains("Linha: 2, Posição: ", erros);
            Assert.Contains("Linha: 3, Posição: ", erros);
            // The messages are expected to contain no apostrophes.
            Assert.DoesNotContain("'", erros);
        }

        [Fact]
        public void ArquivoAusenteEInformadoSemGerarSaida()
        {
            string saida = Arquivo("erros.txt");

            Assert.Contains("não foi encontrado", ValidaXml(Arquivo("falta.xml"), Arquivo("nfe.xsd", Esquema), saida));
            Assert.Contains("não foi encontrado", ValidaXml(Arquivo("nota.xml", "<NFe/>"), Arquivo("falta.xsd"), saida));
            Assert.StartsWith("Uso: ValidadorXml", ValidaXml(saida));
            // None of the three calls, neither the missing-file cases nor the usage case, may
            // create the output file.
            Assert.False(File.Exists(saida));
        }
    }
}
