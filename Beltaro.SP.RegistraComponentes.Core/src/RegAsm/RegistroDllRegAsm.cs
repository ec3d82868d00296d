namespace Beltaro.SP.RegistraComponentes.Core.RegAsm
{
    /// <summary>
    /// Registro de um .dll pelo RegAsm, referenciado por RegistroDllRegAsmResult.
    /// </summary>
    public class RegistroDllRegAsm
    {
    }
}
