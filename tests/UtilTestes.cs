/*
 * Exercises public helpers of the library. ObjectExtension's HTTP POST and GET are run against a
 * local HttpListener, including the null result and static sError message on a server error or
 * when nothing listens. IsFileLocked is tried on open, closed and deleted files, and Logger's
 * append and restart modes on its log file in the working directory.
 */
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Beltaro.Testes
{
    /// <summary>
    /// Os auxiliares públicos da biblioteca: chamadas HTTP e JSON do ObjectExtension,
    /// ExtensionFile.IsFileLocked e Logger.
    /// </summary>
    public class UtilTestes
    {
        /// <summary>
        /// Port 0 lets the system pick a free port. The listener is stopped at once and only the
        /// URL on that port is returned.
        /// </summary>
        private static string PortaLivre()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int porta = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return $"http://127.0.0.1:{porta}/";
        }

        [Fact]
        public async Task PostEGetDevolvemARespostaDoServidorOuNuloComSError()
        {
            string url = PortaLivre();
            using (var servidor = new HttpListener())
            {
                servidor.Prefixes.Add(url);
                servidor.Start();
                // Serves exactly three requests on a background task. A POST body is echoed back,
                // other methods get their method, path and body, and paths ending in erro get
                // status 500.
                var atendimento = Task.Run(() =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        var contexto = servidor.GetContext();
                        string corpo = new StreamReader(contexto.Request.InputStream).ReadToEnd();
                        string resposta = contexto.Request.HttpMethod + " " + contexto.Request.Url.AbsolutePath + " " + corpo;
                        contexto.Response.StatusCode = contexto.Request.Url.AbsolutePath.EndsWith("erro") ? 500 : 200;
                        byte[] bytes = Encoding.UTF8.GetBytes(contexto.Request.HttpMethod == "POST" ? corpo : resposta);
                        contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        contexto.Response.Close();
                    }
                });

                string json = ObjectExtension.JsonSerializer(new DadosRegistry { SubKey = "Componentes", Valor = "NFCe" });
                // The POST body comes back unchanged, so deserializing it must give the same
                // SubKey and Valor.
                var devolvido = ObjectExtension.ObterRetornoApiPost(url + "api/", json, "registrar").JsonDeserialize<DadosRegistry>();
                Assert.Equal("Componentes", devolvido.SubKey);
                Assert.Equal("NFCe", devolvido.Valor);

                // The server saw /api/consultar, so a slash is placed between the base URL and the
                // endpoint name, and a GET sends no body.
                Assert.Equal("GET /api/consultar ", ObjectExtension.ObterRetornoApiGet(url + "api", "{}", "consultar"));

                // sError is static and set on failure, so it is cleared before each failing call.
                ObjectExtension.sError = null;
                Assert.Null(ObjectExtension.ObterRetornoApiGet(url + "api", "{}", "erro"));
                Assert.StartsWith("Ocorreu um erro ao tentar se comunicar com MID-e Client! \n", ObjectExtension.sError);
                // All three requests must be handled within five seconds, otherwise WhenAny
                // returns the delay task.
                Assert.Same(atendimento, await Task.WhenAny(atendimento, Task.Delay(5000)));
            }

            // After the listener is disposed nothing answers at the URL, so the POST also gives
            // null and sets sError.
            ObjectExtension.sError = null;
            Assert.Null(ObjectExtension.ObterRetornoApiPost(url, "{}", "registrar"));
            Assert.StartsWith("Ocorreu um erro ao tentar se comunicar com MID-e Client! \n", ObjectExtension.sError);
        }

        [Fact]
        public void ArquivoEmUsoOuAusenteEstaTravado()
        {
            string arquivo = Path.GetTempFileName();
            var info = new FileInfo(arquivo);
            // A stream that shares reading still counts as locked. Once closed the file is free,
            // and a deleted file is reported as locked.
            using (new FileStream(arquivo, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.True(info.IsFileLocked());
            }
            Assert.False(info.IsFileLocked());
            File.Delete(arquivo);
            Assert.True(info.IsFileLocked());
        }

        [Fact]
        public void LoggerAcrescentaComONivelOuRecomecaOArquivo()
        {
            // The log file sits in the working directory. Two loggers built with true append, and
            // the level tag is padded so ERROR lines up with WARNING.
            string arquivo = Path.GetFullPath("Beltaro.SP.RegistraComponentes.Core.log");
            new Logger(true).Warning("primeira");
            new Logger(true).Error("segunda");
            string[] linhas = File.ReadAllLines(arquivo);
            Assert.EndsWith(" [WARNING] primeira", linhas[linhas.Length - 2]);
            Assert.EndsWith(" [ERROR]   segunda", linhas[linhas.Length - 1]);

            // Building a logger with false starts the file over, leaving only its creation line.
            new Logger(false);
            linhas = File.ReadAllLines(arquivo);
            Assert.Single(linhas);
            Assert.EndsWith(" Beltaro.SP.RegistraComponentes.Core.log is created.", linhas[0]);
        }
    }
}
