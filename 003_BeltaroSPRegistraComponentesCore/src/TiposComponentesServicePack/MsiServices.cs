using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;
using System.Diagnostics;

namespace Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack
{
    public class MsiServices : ComponenteServices
    {
        private Logger log = new Logger(false);

        /// <summary>
        /// Runs the package by its file name from the MsiFile folder, relying on the shell
        /// association for .msi files, and blocks until it exits.
        /// </summary>
        public ComponenteServicePackResult Instalar(dynamic msi)
        {
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            componenteResult.ComponenteServicePack = this;

            try
            {
                var process = new Process();
                process.StartInfo.FileName = Ambiente.ServicePackDir + @"\MsiFile\"+ msi.Nome;
                process.StartInfo.Arguments = "/quiet";
                process.Start();
                // The installer's exit code is not read, so a failed install still returns
                // Resultado = true; only a failure to start is reported.
                process.WaitForExit();

                return componenteResult;
            }
            catch (Exception ex)
            {

                ex = new Exception(@"Não foi possível executar a Acão devido ao seguinte erro: " + ex.InnerException);
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0].ToString());

                return componenteResult;
            }

        }

        /// <summary>
        /// Removes a product by its product code through msiexec /x, with no window, and waits for
        /// it to finish.
        /// </summary>
        public ComponenteServicePackResult Desinstalar(dynamic msi)
        {
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            componenteResult.ComponenteServicePack = this;

            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo("msiexec.exe", String.Format("/x \"{0}\" /quiet", msi.Guid));
                processStartInfo.UseShellExecute = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                var proc = Process.Start(processStartInfo);
                // As with install, the exit code is ignored; Resultado is false only if msiexec
                // cannot be launched.
                proc.WaitForExit();

                return componenteResult;
            }
            catch (Exception ex)
            {
                ex = new Exception(@"Não foi possível executar a Acão devido ao seguinte erro: " + ex.InnerException);
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0].ToString());

                return componenteResult;
            }
        }
    }
}
