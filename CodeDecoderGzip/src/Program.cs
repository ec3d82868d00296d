/*
 * Turns a text file into Base64-encoded gzip of its UTF-8 bytes, or does the reverse, depending on
 * the third argument; Main reads the input, calls EncodeToGzip or Descompacta, and writes the
 * resulting string to the output path.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CodeDecoderGzip
{
    internal class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Uso: CodeDecoderGzip <caminho do arquivo XML> <caminho do arquivo de saída compactado> <compactar (true/false)>");
                return;
            }

            string inputFilePath = args[0];
            string outputFilePath = args[1];
            // bool.Parse accepts only "true" or "false" (any case, with surrounding spaces);
            // anything else throws here, before the try, so the catch below does not handle it.
            bool compress = bool.Parse(args[2]);

            try
            {
                string result;
                if (compress)
                {
                    string xmlContent = File.ReadAllText(inputFilePath);
                    result = EncodeToGzip(xmlContent);
                }
                else
                {
                    string compressedBase64 = File.ReadAllText(inputFilePath);
                    result = Descompacta(compressedBase64);
                }

                File.WriteAllText(outputFilePath, result);
                Console.WriteLine("Operação " + (compress ? "de compactação" : "de descompactação") + " realizada com sucesso.");
            }
            catch (Exception ex)
            {
                // Read, decode and write failures all end up here with just the message printed,
                // and the output file is not written.
                Console.WriteLine("Erro ao processar o arquivo: " + ex.Message);
            }
        }

        public static string EncodeToGzip(string toEncode)
        {
            byte[] bitInformation = Encoding.UTF8.GetBytes(toEncode);

            using (MemoryStream memStr = new MemoryStream())
            {
                // leaveOpen is true so memStr survives disposing zip; disposing zip first writes
                // the gzip footer, so ToArray must run after this block.
                using (GZipStream zip = new GZipStream(memStr, CompressionMode.Compress, true))
                {
                    zip.Write(bitInformation, 0, bitInformation.Length);
                }

                byte[] returnValue = memStr.ToArray();
                return Convert.ToBase64String(returnValue);
            }
        }

        public static string Descompacta(string binario)
        {
            string textoConvertido = string.Empty;
            // Input that is not valid Base64 or not gzip data throws here or while reading, and
            // Main's catch reports it.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(binario)))
            {
                using (GZipStream innerZip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    // StreamReader defaults to UTF-8 with BOM detection, matching the UTF-8 bytes
                    // EncodeToGzip writes.
                    using (StreamReader sr = new StreamReader(innerZip))
                    {
                        textoConvertido = sr.ReadToEnd();
                    }
                }
            }
            return textoConvertido;
        }
    }
}
