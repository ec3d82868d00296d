/*
 * Holds the environment settings that component actions run against: it writes a set of directory
 * keys and the component JSON value to the app settings, and reads them back into its properties.
 * GravarPropriedadesAmbiente builds the values from ApplicationName, a registry lookup and the
 * Common Files folder. RetornarPropriedadesDoAmbiente later reads the same keys, checks each
 * directory exists and deserializes the component list. Both public methods report failure through
 * Resultado and MensagemErro instead of throwing, and log the first message.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    using Util;
    using System;
    using System.IO;
    using Interfaces;

    /// <summary>
    /// Configuracoes do ambiente do servicePack.
    /// </summary>
    public class Ambiente : IAmbiente
    {
        #region Atributos

        Logger log = new Logger(append: true);
        private const string DEFAULT_DIRECTORY = "Default directory";
        private const string SERVICE_PACK = "ServicePack";
        private const string USER_PROGRAMS = "UserPrograms";
        /// <summary>
        /// These four suffixes start with a backslash because they are appended to the Common Files
        /// path by plain concatenation, not Path.Combine.
        /// </summary>
        private const string LINXPOS = @"\Beltaro Sistemas\BeltaroPOS";
        private const string LINXB2C = @"\Beltaro Sistemas\BeltaroB2C";
        private const string BeltaroPOWS = @"\Beltaro Sistemas\BeltaroPOWS";
        private const string SHARED = @"\Beltaro Sistemas\Shared";

        /// <summary>
        /// Set only inside RetornarPropriedadesDoAmbiente, on this instance and on the copy it
        /// returns.
        /// </summary>
        public string ServicePackDir { get; private set; }

        public string BeltaroPosDir { get; private set; }

        public string ServicePackJson { get; private set; }

        public string CommonFilesBeltaroPosDir { get; private set; }

        public string CommonFilesSharedDir { get; private set; }

        public ServicePackComponentes Componentes { get; private set; }

        /// <summary>
        /// Read only by GravarPropriedadesAmbiente to pick the registry entry and folders, so it
        /// must be set before that call.
        /// </summary>
        public string ApplicationName { get; set; }
        
        #endregion
        /// <summary>
        /// Valida se o diretorio informado em parametro existe e esta acessivel.
        /// </summary>
        /// <param name="diretorio">Caminho do diretorio.</param>
        /// <returns>O diretorio validado.</returns>
        public string ValidarDiretorioAppSetting(string diretorio)
        {
            // A missing or inaccessible directory is logged and rethrown as a plain Exception
            // carrying only the message, so callers can't catch DirectoryNotFoundException by
            // type.
            try
            {
                if (!DiretorioValido(diretorio))
                {
                    throw new DirectoryNotFoundException($"O diretório: {diretorio} não existe ou não foi possível acessar.");
                }

                return diretorio;
            }
            catch (Exception ex)
            {
                log.Error($"O diretório: {diretorio} não existe ou não foi possível acessar.");
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Recupera as propriedades que estão listadas no arquivo app.config.
        /// </summary>
     public ConfiguradorAmbienteResult RetornarPropriedadesDoAmbiente()
        {
            // The first failing step stops the rest, and properties already assigned on this
            // instance keep their new values.
            var result = new ConfiguradorAmbienteResult();
            result.Resultado = true;

            try
            {
                // A missing setting becomes an empty string, which Directory.Exists rejects, so
                // each of these four keys must name an existing directory.
                ServicePackDir = ValidarDiretorioAppSetting(AppSettingUtil.ReadSetting("ServicePackDir") ?? "");
                BeltaroPosDir = ValidarDiretorioAppSetting(AppSettingUtil.ReadSetting("BeltaroPosDir") ?? "");
                CommonFilesBeltaroPosDir = ValidarDiretorioAppSetting(AppSettingUtil.ReadSetting("CommonFilesBeltaroPosDir") ?? "");
                CommonFilesSharedDir = ValidarDiretorioAppSetting(AppSettingUtil.ReadSetting("CommonFilesSharedDir") ?? "");
                // Not checked as a directory; an empty value fails in RetornarComponentes instead.
                ServicePackJson = (AppSettingUtil.ReadSetting("ServicePackJson") ?? "");

                Componentes = RetornarComponentes(ServicePackJson);

                // The returned Ambiente copies the values just read, but not ApplicationName,
                // which stays null on it.
                var ambiente = new Ambiente
                {
                    ServicePackDir = ServicePackDir,
                    BeltaroPosDir = BeltaroPosDir,
                    CommonFilesBeltaroPosDir = CommonFilesBeltaroPosDir,
                    CommonFilesSharedDir = CommonFilesSharedDir,
                    ServicePackJson = ServicePackJson,
                    Componentes = Componentes
                };
                result.Ambiente = ambiente;

            }
            catch (Exception ex)
            {
                result.Resultado = false;
                result.MensagemErro = ex.GetExceptionMessages();
                log.Error(result.MensagemErro[0]);
            }
            return result;
        }

        /// <summary>
        /// Grava as configurações do ambiente no arquivo app.config.
        /// </summary>
        public ConfiguradorAmbienteResult GravarPropriedadesAmbiente()
        {
            // Only the settings are written; this instance's properties change only when
            // RetornarPropriedadesDoAmbiente reads the keys back. Writes made before an exception
            // are not undone here.
            var result = new ConfiguradorAmbienteResult();
            result.Resultado = true;

            try
            {
                // For the one name tested here, ServicePackDir is the registry directory plus
                // USER_PROGRAMS and the Common Files suffix is LINXB2C; other names use
                // SERVICE_PACK, e.g. directory D gives Path.Combine(D, SERVICE_PACK).
                if (ApplicationName != "BeltaroB2C Manager")
                {
                    AppSettingUtil.AddUpdateAppSettings("ServicePackDir", Path.Combine(RegistryUtil.LerChaveRegistry(DEFAULT_DIRECTORY, ApplicationName), SERVICE_PACK));

                    // Matching ignores case through ToUpper; names matching neither value fall
                    // back to LINXB2C. A null ApplicationName throws by this point and is reported
                    // through the catch.
                    if (ApplicationName.ToUpper() == "BELTAROPOS")
                    {
                        AppSettingUtil.AddUpdateAppSettings("CommonFilesBeltaroPosDir", CommonFilesx86() + LINXPOS);
                    }
                    else if (ApplicationName.ToUpper() == "BELTAROPOWS")
                    {
                        AppSettingUtil.AddUpdateAppSettings("CommonFilesBeltaroPosDir", CommonFilesx86() + BeltaroPOWS);
                    }
                    else
                    {
                        AppSettingUtil.AddUpdateAppSettings("CommonFilesBeltaroPosDir", CommonFilesx86() + LINXB2C);
                    }
                }
                else
                {
                    AppSettingUtil.AddUpdateAppSettings("ServicePackDir", Path.Combine(RegistryUtil.LerChaveRegistry(DEFAULT_DIRECTORY, ApplicationName), USER_PROGRAMS));
                    AppSettingUtil.AddUpdateAppSettings("CommonFilesBeltaroPosDir", CommonFilesx86() + LINXB2C);

                }

                // The same registry value without suffix, so it is the parent of ServicePackDir.
                AppSettingUtil.AddUpdateAppSettings("BeltaroPosDir", RegistryUtil.LerChaveRegistry(DEFAULT_DIRECTORY, ApplicationName));
                AppSettingUtil.AddUpdateAppSettings("ServicePackJson", JsonUtil.ArquivoJson());
                AppSettingUtil.AddUpdateAppSettings("CommonFilesSharedDir", CommonFilesx86() + SHARED);
            }
            catch (Exception ex)
            {
                result.Resultado = false;
                result.MensagemErro = ex.GetExceptionMessages();
                log.Error(result.MensagemErro[0]);
            }
            return result;
        }


        #region Metodos Privados   

        /// <summary>
        /// Retorna os da configuracao do servicePack.
        /// </summary>
        /// <param name="componentesJson">Json que contem as dependencias dos servicos.</param>
        /// <returns>Lista de Compoentes.</returns>
        private ServicePackComponentes RetornarComponentes(string componentesJson)
        {
            // Only null or empty is rejected; any other value goes as it stands to
            // JsonDeserialize, whose failures reach the caller's catch.
            if (string.IsNullOrEmpty(componentesJson))
                throw new ArgumentNullException("O arquivo .json com as configuracoes dos componentes não pode ser nulo ou vazio.");

            return componentesJson.JsonDeserialize<ServicePackComponentes>();
        }

        /// <summary>
        /// Valida se o diretorio informado existe.
        /// </summary>
        /// <param name="diretorio">Caminho do dierotio</param>
        private static bool DiretorioValido(string diretorio)
        {
            return Directory.Exists(diretorio);
        }


        /// <summary>
        /// Recupera o diretorio do CommonFilesx86.
        /// </summary>
        private static string CommonFilesx86()
        {
            // A 64-bit process, or a 32-bit one with PROCESSOR_ARCHITEW6432 set (running under
            // WOW64), is on 64-bit Windows and gets the x86 Common Files folder; otherwise the
            // single Common Files folder is used.
            if (IntPtr.Size == 8 || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432")))
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
            }
            else
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
        }


        #endregion
    }
}
