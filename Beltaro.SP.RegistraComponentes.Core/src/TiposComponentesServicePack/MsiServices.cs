/*
 * Installs an MSI package by starting the file from the MsiFile folder under ServicePackDir with
 * /quiet. Uninstalls one by passing its Guid to msiexec /x. Both methods take a dynamic argument
 * whose members are read at run time, wait for the process to end, and report through a result
 * whose Resultado starts true. Exceptions, including a missing member on the dynamic argument,
 * become Resultado false with the first message logged.
 */
using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;
using System.Diagnostics;

namespace Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack
{
    public class MsiServices : ComponenteServices
    {
        private Logger log = new Logger(true);

        public ComponenteServicePackResult Instalar(dynamic msi)
        {
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            componenteResult.ComponenteServicePack = this;

            try
            {
                using (var process = new Process())
                {
                    // For example, ServicePackDir C:\SP and Nome pkg.msi give
                    // C:\SP\MsiFile\pkg.msi.
                    process.StartInfo.FileName = Ambiente.ServicePackDir + @"\MsiFile\"+ msi.Nome;
                    process.StartInfo.Arguments = "/quiet";
                    process.Start();
                    // A nonzero exit code of the installer is reported like a failure to start.
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new Exception($"O pacote {msi.Nome} terminou com o código de saída {process.ExitCode}.");
                }

                return componenteResult;
            }
            catch (Exception ex)
            {

                ex = new Exception(@"Não foi possível executar a Acão devido ao seguinte erro: " + (ex.InnerException ?? ex).Message);
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0]);

                return componenteResult;
            }

        }

        public ComponenteServicePackResult Desinstalar(dynamic msi)
        {
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            componenteResult.ComponenteServicePack = this;

            try
            {
                // The Guid is quoted as the product to remove, so a Guid g gives /x "g" /quiet.
                // With UseShellExecute false and a hidden window style, msiexec runs with no
                // visible window.
                ProcessStartInfo processStartInfo = new ProcessStartInfo("msiexec.exe", String.Format("/x \"{0}\" /quiet", msi.Guid));
                processStartInfo.UseShellExecute = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                using (var proc = Process.Start(processStartInfo))
                {
                    // The exit code is ignored; Resultado is false only if msiexec cannot be
                    // launched.
                    proc.WaitForExit();
                }

                return componenteResult;
            }
            catch (Exception ex)
            {
                ex = new Exception(@"Não foi possível executar a Acão devido ao seguinte erro: " + (ex.InnerException ?? ex).Message);
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0]);

                return componenteResult;
            }
        }
    }
}
