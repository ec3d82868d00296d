/*
 * Wraps an IAmbiente so that failures in writing or reading the environment settings come back as
 * a ConfiguradorAmbienteResult rather than as exceptions. Each public method delegates to one
 * IAmbiente call. On an exception, it marks the result as failed, stores the error messages and
 * logs the first one.
 */
using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using Beltaro.SP.RegistraComponentes.Core.Model;
using Beltaro.SP.RegistraComponentes.Core.Util;
using System;

namespace Beltaro.SP.RegistraComponentes.Core
{
    public class ConfiguradorAmbiente
    {
        private readonly IAmbiente _ambiente;
        private Logger log = new Logger(true);

        public ConfiguradorAmbiente(IAmbiente ambiente)
        {
            _ambiente = ambiente;
        }

        /// <summary>
        /// Seta as confiurações do ambiente
        /// </summary>
        public ConfiguradorAmbienteResult SetarConfiguracoesAmbiente()
        {
            // Built ahead of time so the catch block has an object to mark as failed, because the
            // assignment below never happens when the call throws.
            ConfiguradorAmbienteResult retorno = new ConfiguradorAmbienteResult();

            try
            {
                retorno = _ambiente.GravarPropriedadesAmbiente();
            }
            catch (Exception e)
            {
                retorno.Resultado = false;
                retorno.MensagemErro = e.GetExceptionMessages();
                // Only the first collected message is logged, while the whole list goes back to
                // the caller in the result.
                log.Error(retorno.MensagemErro[0]);
            }

            return retorno;
        }

        /// <summary>
        /// Retorna as configurações do ambiente
        /// </summary>
        public ConfiguradorAmbienteResult RetornarAmbienteConfigurado()
        {
            ConfiguradorAmbienteResult retorno = new ConfiguradorAmbienteResult();

            try
            {
                retorno = _ambiente.RetornarPropriedadesDoAmbiente();
            }
            catch (Exception e)
            {
                retorno.Resultado = false;
                retorno.MensagemErro = e.GetExceptionMessages();
                log.Error(retorno.MensagemErro[0]);
            }

            return retorno;
        }
    }
}
