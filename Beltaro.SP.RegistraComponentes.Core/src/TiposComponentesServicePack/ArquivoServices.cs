/*
 * A ComponenteServices subtype with only an empty constructor and no members of its own.
 */
using Beltaro.SP.RegistraComponentes.Core.Interfaces;

namespace Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack
{
    public class ArquivoServices : ComponenteServices
    {
        public ArquivoServices()
        {

        }
    }
}
