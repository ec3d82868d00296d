/*
 * Registry subkey and value pair attached to a DLL entry.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    public class DadosRegistry
    {
        public string SubKey { get; set; }
        public string Valor { get; set; }
    }
}
