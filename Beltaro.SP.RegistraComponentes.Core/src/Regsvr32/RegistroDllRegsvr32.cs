namespace Beltaro.SP.RegistraComponentes.Core.Regsvr32
{
    using Util;

    /// <summary>
    /// Registra componentes COM pelo regsvr32.
    /// </summary>
    public class RegistroDllRegsvr32
    {
        /// <summary>
        /// Registra o componente pelo regsvr32.
        /// </summary>
        /// <param name="parameters">TipoInstalacao (opção do regsvr32, pode ser vazia) e caminho do arquivo.</param>
        /// <returns>O resultado da execução do regsvr32.</returns>
        public static Model.ProcessHelpResult RegistrarComponente(string[] parameters)
        {
            string opcao = string.IsNullOrEmpty(parameters[0]) ? "" : string.Format("/{0} ", parameters[0]);
            return new ProcessHelp().ExecuteCommand(string.Format("regsvr32.exe {0}\"{1}\"", opcao, parameters[1]));
        }
    }
}
