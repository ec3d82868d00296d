/*
 * Contract for loading environment settings into a result and writing them back.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Interfaces
{
    using Model;

    public interface IAmbiente
    {
        ConfiguradorAmbienteResult RetornarPropriedadesDoAmbiente();
        ConfiguradorAmbienteResult GravarPropriedadesAmbiente();
    }
}
