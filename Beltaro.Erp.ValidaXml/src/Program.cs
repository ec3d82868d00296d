using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Beltaro.Erp.ValidaXml
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Exactly three arguments are required; otherwise the usage text is printed and no
                // output file is created.
                if (args.Length != 3)
                {
                    Console.WriteLine("Uso: ValidadorXml <caminho-xml> <caminho-esquema> <caminho-saida>");
                    return;
                }

                string caminhoXml = args[0];
                string caminhoEsquema = args[1];
                string caminhoSaida = args[2];

                // Carregar o esquema da nota
                XmlSchemaSet schemaSet = new XmlSchemaSet();

                // Verificar se o XML existe
                if (!File.Exists(caminhoXml))
                {
                    Console.WriteLine("O arquivo XML '" + caminhoXml + "' não foi encontrado.");
                    return;
                }
                if (!File.Exists(caminhoEsquema))
                {
                    Console.WriteLine("O arquivo Schema '" + caminhoEsquema + "' não foi encontrado.");
                    return;
                }

                // Add o schema com targetNamespace null ou vazio
                schemaSet.Add(null, caminhoEsquema);

                // Adicionar o namespace correto
                schemaSet.Add("http://www.portalfiscal.inf.br/nfe", caminhoEsquema);

                // Configurar o validador
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                readerSettings.ValidationType = ValidationType.Schema;
                readerSettings.Schemas.Add(schemaSet);

                StringBuilder errorStringBuilder = new StringBuilder();
                // The lambda captures errorStringBuilder so the static callback can collect every
                // message across the whole read instead of stopping at the first one.
                readerSettings.ValidationEventHandler += (sender, e) => ValidationCallback(sender, e, errorStringBuilder);

                // Iniciar a validação
                using (XmlReader reader = XmlReader.Create(caminhoXml, readerSettings))
                {
                    // The loop body is empty on purpose: reading every node is what makes the
                    // reader validate, and each problem is reported through the callback rather
                    // than thrown.
                    while (reader.Read()) { }
                }

                // Se a validação retornar erros, gravá-los no arquivo de saída
                if (errorStringBuilder.Length > 0)
                {
                    // Single quotes are stripped from the whole text, including quotes that belong
                    // to values inside the messages.
                    string saida = errorStringBuilder.ToString();
                    // Retirar as aspas simples no nome dos registros do XML
                    saida = saida.Replace("'", "");

                    // Gravar o resultado no arquivo de saída
                    File.WriteAllText(caminhoSaida, saida, Encoding.UTF8);
                    Console.WriteLine("Erros de validação salvos em '" + caminhoSaida + "'.");
                }
                else
                {
                    // Gravar arquivo de saída vazio
                    File.WriteAllText(caminhoSaida, "", Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                // A malformed XML file or an unreadable schema lands here, and in that case no
                // output file is written.
                Console.WriteLine("Erro: " + ex.Message);
                return;
            }
        }

        // Método de callback para eventos de validação
        private static void ValidationCallback(object sender, ValidationEventArgs e, StringBuilder errorStringBuilder)
        {
            // Ignorar avisos e erros relacionados à assinatura
            if (e.Message.Contains("Signature"))
            {
                // Any message whose text contains "Signature", error or warning, is dropped before
                // the severity check, so it never reaches the output file.
                Console.WriteLine("Aviso: Ignorando erro relacionado a 'Signature'.");
                return;
            }

            // Capturar erros
            if (e.Severity == XmlSeverityType.Error)
            {
                errorStringBuilder.AppendLine("Erro de validação: " + e.Message);

                // The sender is the validating reader; when it exposes IXmlLineInfo, the line and
                // position of the failing node are written right after the error text.
                IXmlLineInfo lineInfo = sender as IXmlLineInfo;
                if (lineInfo != null)
                {
                    errorStringBuilder.AppendLine($"Linha: {lineInfo.LineNumber}, Posição: {lineInfo.LinePosition}");
                }
            }
            else
            {
                // Warnings are recorded without a position, so a non-empty output file can hold
                // only warnings.
                errorStringBuilder.AppendLine("Aviso de validação: " + e.Message);
            }
        }


    }
}
