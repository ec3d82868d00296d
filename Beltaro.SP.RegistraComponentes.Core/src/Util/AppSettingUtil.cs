/*
 * Reads and writes appSettings entries in the configuration file tied to the executing assembly's
 * own location, not the host process's config. Both methods open that file again on each call.
 * They catch only configuration errors, which they log and rethrow wrapped around the original
 * exception.
 */
using System.Configuration;
using System.Reflection;

namespace Beltaro.SP.RegistraComponentes.Core.Util
{
    public class AppSettingUtil
    {
        public static Logger log = new Logger(true);

        /// <summary>
        /// Leitura das chaves no config
        /// </summary>
        /// <param name="key">Chave app.config</param>
        /// <returns>Valor da chave key app.config</returns>
        public static string ReadSetting(string key)
        {
            try
            {
                // OpenExeConfiguration given a path loads that path plus ".config", so Core.dll
                // reads Core.dll.config.
                string mapping = Assembly.GetExecutingAssembly().Location;
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(mapping);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;
                // A missing key, or a null value, comes back as the text "Not Found" rather than
                // null, so callers must compare against that string.
                var result = (settings[key] != null ? settings[key].Value : null) ?? "Not Found";
                return result;
            }
            catch (ConfigurationErrorsException ex)
            {
                log.Error(string.Format("AppSettings is empty: {0}.",ex.GetaAllMessages()));
                throw new ConfigurationErrorsException("AppSettings is empty." + ex.GetaAllMessages(), ex);
            }
        }

        public static void AddUpdateAppSettings(string key, string value)
        {
            try
            {
                string mapping = Assembly.GetExecutingAssembly().Location;
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(mapping);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;

                // New keys are added and existing ones overwritten, so repeated calls with the
                // same key update in place instead of duplicating.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }

                // Modified writes only the changed entries. RefreshSection then drops the cached
                // section so later ConfigurationManager reads see the new value.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException ex)
            {
                log.Error(string.Format("Error writing app settings: {0}.", ex.GetaAllMessages()));
                throw new ConfigurationErrorsException("Error writing app settings" + ex.GetaAllMessages(), ex);
            }
        }
    }
}
