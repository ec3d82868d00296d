/*
 * Registers and unregisters a DLL with RegAsm or regsvr32, then records the outcome as a .T. or
 * .F. string in the current user's registry. Registrar is the entry point and picks the tool from
 * dll.TipoRegistro. For RegAsm it first calls DesRegistrar, so the assembly is unregistered before
 * it is registered again. AtualizarComponenteNoRegistroDoWindows writes the flag only for a fixed
 * set of DLL names. Each method reports through a ComponenteServicePackResult whose Resultado
 * starts true and turns false on a failed tool run or a caught exception, with the messages in
 * MensagemErro.
 */
using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.RegAsm;
using Beltaro.SP.RegistraComponentes.Core.Regsvr32;
using Beltaro.SP.RegistraComponentes.Core.Util;
using Microsoft.Win32;
using System;

namespace Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack
{
    public class DllServices : ComponenteServices
    {
        private Logger log = new Logger(true);
        /// <summary>
        /// Option suffix appended to the RegAsm command and rebuilt on each RegAsm run:
        /// TipoInstalacao "codebase" gives " /codebase", while an empty or null one gives "". As an
        /// instance field it is shared by calls on the same object.
        /// </summary>
        private string CODE_BASE = "";

        /// <summary>
        /// Registers the DLL and returns the outcome; ComponenteServicePack points at this instance
        /// on every path. Example: TipoRegistro "regasm" with the file present, where unregistering
        /// and registering both succeed, returns Resultado true and writes .T. to the registry.
        /// </summary>
        public ComponenteServicePackResult Registrar(DLL dll)
        {
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            componenteResult.ComponenteServicePack = this;

            string caminhoArquivo = FileUtil.RetornarCaminhoCompletoComponente(dll.Nome, dll.CaminhoDestino, dll.Ambiente);
            // A file that is not on disk is not an error: the method returns Resultado true
            // without running a tool or touching the registry.
            if (!FileUtil.ArquivoExiste(caminhoArquivo))
                return componenteResult;


            // Argument array for regsvr32 only, ordered install type then file path; the RegAsm
            // branch builds its own command line.
            string[] parameters = new string[] { dll.TipoInstalacao, caminhoArquivo };
            // GetRuntimeDirectory returns the folder of the CLR running this process, ending in a
            // separator, so RegAsm comes from that same runtime.
            string regasmPath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory() + "RegAsm.exe";
            ProcessHelpResult processResult = new ProcessHelpResult();
            ProcessHelp ph = new ProcessHelp();

            try
            {
                // ToUpper makes the match case-insensitive. A value matching neither case leaves
                // Resultado true with nothing run or recorded. A null TipoRegistro throws here and
                // ends in the catch below.
                switch (dll.TipoRegistro.ToUpper())
                {
                    case "REGASM":
                        // DesRegistrar's result replaces the one built above; when unregistering
                        // fails, registration is not attempted and its messages are returned.
                        componenteResult = this.DesRegistrar(dll);
                        if (componenteResult.Resultado)
                        {
                            this.CODE_BASE = string.IsNullOrEmpty(dll.TipoInstalacao) ? "" : string.Format(" /{0}", dll.TipoInstalacao);
                            // The path is quoted so spaces in it survive. For example,
                            // C:\App\x.dll with TipoInstalacao "codebase" runs RegAsm.exe
                            // "C:\App\x.dll" followed by /codebase.
                            processResult = ph.ExecuteCommand(string.Format("{0} \"{1}\" {2}", regasmPath, caminhoArquivo, this.CODE_BASE));
                            // On failure .F. is written here and break leaves the switch, skipping
                            // the update after this block.
                            if (!processResult.Resultado)
                            {
                                componenteResult.Resultado = processResult.Resultado;
                                componenteResult.MensagemErro = processResult.MensagemErro;
                                AtualizarComponenteNoRegistroDoWindows(dll, false);
                                break;
                            }
                        }
                        // Also reached when the unregister step failed, so the registry records
                        // the outcome that Resultado holds.
                        AtualizarComponenteNoRegistroDoWindows(dll, componenteResult.Resultado);
                        break;
                    case "REGSVR32":
                        // The registry records the outcome of regsvr32, as on the REGASM branch.
                        processResult = RegistroDllRegsvr32.RegistrarComponente(parameters);
                        if (!processResult.Resultado)
                        {
                            componenteResult.Resultado = processResult.Resultado;
                            componenteResult.MensagemErro = processResult.MensagemErro;
                        }
                        AtualizarComponenteNoRegistroDoWindows(dll, componenteResult.Resultado);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The message holds the inner exception's text, or the exception's own when there
                // is no inner one.
                ex = new Exception(@"Não foi possível executar a Acão devido ao seguinte erro: " + (ex.InnerException ?? ex).Message);
                // Exceptions from the tool runs become Resultado false with no registry update;
                // only the first message of the list is logged.
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0]);
            }
            return componenteResult;
        }

        /// <summary>
        /// Unregisters the assembly with RegAsm /u and returns the outcome; a missing file counts
        /// as success. On failure it writes .F. to the registry. On success it writes nothing,
        /// leaving the flag to Registrar.
        /// </summary>
        public ComponenteServicePackResult DesRegistrar(DLL dll)
        {
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            componenteResult.ComponenteServicePack = this;

            string caminhoArquivo = FileUtil.RetornarCaminhoCompletoComponente(dll.Nome, dll.CaminhoDestino, dll.Ambiente);
            if (!FileUtil.ArquivoExiste(caminhoArquivo))
                return componenteResult;

            // The /u switch is part of the executable string, so the command reads RegAsm.exe /u
            // followed by the quoted path.
            var regasmPath = System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory() + "RegAsm.exe /u";
            ProcessHelpResult processResult = new ProcessHelpResult();
            ProcessHelp ph = new ProcessHelp();

            try
            {
                processResult = ph.ExecuteCommand(string.Format("{0} \"{1}\"", regasmPath, caminhoArquivo));
                if (!processResult.Resultado)
                {
                    componenteResult.Resultado = processResult.Resultado;
                    componenteResult.MensagemErro = processResult.MensagemErro;
                    AtualizarComponenteNoRegistroDoWindows(dll, false);
                }

            }
            catch (Exception ex)
            {
                ex = new Exception(@"Não foi possível executar a Acão devido ao seguinte erro: " + (ex.InnerException ?? ex).Message);
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0]);
            }
            return componenteResult;

        }

        /// <summary>
        /// Writes .T. or .F. under one or two fixed keys in HKEY_CURRENT_USER, chosen by
        /// Ambiente.BeltaroPosDir. Resultado turns false only when an exception is caught, and
        /// ComponenteServicePack stays null. Registrar and DesRegistrar ignore this result, so a
        /// failed write shows only in the log.
        /// </summary>
        public ComponenteServicePackResult AtualizarComponenteNoRegistroDoWindows(DLL dll, bool registroSucesso)
        {
            var value = registroSucesso ? ".T." : ".F.";
            ComponenteServicePackResult componenteResult = new ComponenteServicePackResult();
            componenteResult.Resultado = true;
            try
            {
                // Compared case-insensitively; a null BeltaroPosDir throws and lands in the catch.
                if (Ambiente.BeltaroPosDir.ToUpper().Contains("LINXPOS"))
                {
                    // CreateSubKey opens the key, creating it if absent, with write access to its
                    // subtree; using closes it.
                    using (RegistryKey baseKey = Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS", RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        // Values are written only when the base key already holds at least one
                        // value, so a key that was just created empty gets no subkey.
                        if (baseKey.ValueCount > 0)
                        {
                            // Only the eight names tested in this block get a value, compared
                            // after ToUpper; any other DLL leaves the registry as it is. The names
                            // differ, so at most one block runs per key.
                            if (dll.Nome.ToUpper() == "BELTARO.NFCE.FOXPRO.DLL")
                            {
                                // CreateSubKey makes sure the subkey exists and closes that handle
                                // at once, then OpenSubKey with true gives a writable handle.
                                // DadosRegistry.Valor is the value's name, and its data is the .T.
                                // or .F. string.
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                // Both subkey handles are released once the value is written.
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "LINXDTEF.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.POS1985.BO.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.PROCESSAR.NOTAS.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.ETL.INTEGRATION.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "LINXPOS.BUSINESS.PROMOTION.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.BLOCOX.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "LINXMOBCOMPONENTS.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }
                        }
                    }
                }

                // This marker begins with the one tested above, so any directory passing this test
                // also passed the first and gets the flag under both keys.
                if (Ambiente.BeltaroPosDir.ToUpper().Contains("LINXPOS-E"))
                {
                    using (RegistryKey baseKey = Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS-e", RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        if (baseKey.ValueCount > 0)
                        {
                            if (dll.Nome.ToUpper() == "BELTARO.NFCE.FOXPRO.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "LINXDTEF.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.POS1985.BO.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.PROCESSAR.NOTAS.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.ETL.INTEGRATION.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "LINXPOS.BUSINESS.PROMOTION.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "BELTARO.BLOCOX.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }

                            if (dll.Nome.ToUpper() == "LINXMOBCOMPONENTS.DLL")
                            {
                                baseKey.CreateSubKey(dll.DadosRegistry.SubKey).Close();
                                using (RegistryKey objKey = baseKey.OpenSubKey(dll.DadosRegistry.SubKey, true))
                                    objKey.SetValue(dll.DadosRegistry.Valor, value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Writes already made to the first key are not undone when a later step throws.
                componenteResult.Resultado = false;
                componenteResult.MensagemErro = ex.GetExceptionMessages();
                log.Error(componenteResult.MensagemErro[0]);
            }
            return componenteResult;
        }
    }
}
