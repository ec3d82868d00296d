using Beltaro.SP.RegistraComponentes.Core.Interfaces;

namespace Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack
{
    /// <summary>
    /// Marker type for executables; it carries no behaviour of its own.
    /// </summary>
    public class ExeServices : ComponenteServices
    {
        public ExeServices()
        {

        }
    }
}
