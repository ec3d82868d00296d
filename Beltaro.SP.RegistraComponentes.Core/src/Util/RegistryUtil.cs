/*
 * Reads and writes string values under a per-product path below Software, in HKEY_CURRENT_USER or
 * under a key the caller supplies. The productName argument picks one of three exactly matched
 * names; anything else, including null, uses a fourth, default path. Keys are opened with
 * CreateSubKey, so the path is created if it is missing, even when only reading.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using Microsoft.Win32;

  public class RegistryUtil
  {
    // Retorna chave e valor do registro
    public static string LerChaveRegistry(string chave, string productName, RegistryKey subKey = null)
    {
      if (productName == "BeltaroB2C Manager")
      {
        // When subKey is given, the same relative path is created beneath it. Only the key opened
        // here is disposed; subKey stays owned by the caller.
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroB2C Manager") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroB2C Manager"))
        {
          if (key != null)
          {
            // A missing value returns "". A value of another registry kind, such as a DWORD, makes
            // the (string) cast throw InvalidCastException.
            return (string)key.GetValue(chave) ?? "";
          }
          // Returns "" when no key could be opened.
          return "";
        }
      }
      else if (productName == "BeltaroPOWS")
      {
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOWS") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOWS"))
        {
          if (key != null)
          {
            return (string)key.GetValue(chave) ?? "";
          }
          return "";
        }
      }
      else if (productName == "BeltaroPOS")
      {
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS"))
        {
          if (key != null)
          {
            return (string)key.GetValue(chave) ?? "";
          }
          return "";
        }
      }
      else
      {
        // Default path for every productName not matched above.
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS-e") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS-e"))
        {
          if (key != null)
          {
            return (string)key.GetValue(chave) ?? "";
          }
          return "";
        }
      }
    }

    // Grava chave e valor no registro
    public static void GravarChaveRegistry(string chave, string valor, string productName, RegistryKey subKey = null)
    {

      // A null name or null value writes nothing and gives no signal; an empty string is still
      // written.
      if (chave == null) return;
      if (valor == null) return;
      if (productName == "BeltaroB2C Manager")
      {
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroB2C Manager") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroB2C Manager"))
        {
          if (key == null) return;
          // A string value is stored as REG_SZ and replaces any existing value with the same name.
          key.SetValue(chave, valor);
        }
      }
      else if (productName == "BeltaroPOWS")
      {
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOWS") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOWS"))
        {
          if (key == null) return;
          key.SetValue(chave, valor);
        }
      }
      else if (productName == "BeltaroPOS")
      {
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS"))
        {
          if (key == null) return;
          key.SetValue(chave, valor);
        }
      }
      else
      {
        using (RegistryKey key = (subKey == null) ? Registry.CurrentUser.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS-e") : subKey.CreateSubKey(@"Software\Beltaro Sistemas\BeltaroPOS-e"))
        {
          if (key == null) return;
          // Writes to the default path, shared by every unmatched productName.
          key.SetValue(chave, valor);
        }
      }
    }
  }
}
