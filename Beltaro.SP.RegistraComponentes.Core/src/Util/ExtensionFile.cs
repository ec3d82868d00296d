namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using System.IO;

  public static class ExtensionFile
  {
    /// <summary>
    /// Verifica se o arquivo esta em uso
    /// </summary>
    public static bool IsFileLocked(this FileInfo file)
    {
      FileStream stream = null;
      try
      {
        // FileShare.None makes the open fail while any other handle is open on the file, so an
        // IOException here means "locked" or "not found".
        stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
      }
      catch (IOException)
      {
        // the file is unavailable because it is:
        // still being written to
        // or being processed by another thread
        // or does not exist (has already been processed)
        return true;
      }
      finally
      {
        // Close only the handle this check opened, so the probe never leaves the file held itself.
        if (stream != null)
          stream.Close();
      }

      return false;
    }
  }
}
