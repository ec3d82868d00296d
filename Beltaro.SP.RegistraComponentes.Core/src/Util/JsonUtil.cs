namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using System;
  using System.IO;

  public class JsonUtil
  {
    /// <summary>
    /// Obtem o caminho do arquivo json ServicePackComponentes.json
    /// </summary>
    public static string ArquivoJson()
    {
      string directory = AppDomain.CurrentDomain.BaseDirectory;

      // The existence check is for the exact name, but the loop below reads the first file whose
      // name merely ends with it, which may be a different file.
      if (!File.Exists($"{directory}\\ServicePackComponentes.json"))
        throw new FileNotFoundException($"O arquivo .json com as configurações dos componentes não foi encontrado no diretório: {directory}. Verifique.");

      try
      {
        // Returns on the first match; enumeration order decides which file wins when several
        // match.
        foreach (var file in Directory.EnumerateFiles(directory, "*ServicePackComponentes.json"))
        {
          return File.ReadAllText(file);
        }
      }
      catch (Exception ex)
      {
        log.Error($"O arquivo .json com as configurações dos componentes não foi encontrado no diretório: {directory} .Verifique." + ex.Message);
        throw new FileNotFoundException($"O arquivo .json com as configurações dos componentes não foi encontrado no diretório: {directory} .Verifique." + ex.Message);
      }

      // Reached only if the enumeration yields nothing.
      return null;
    }

    /// <summary>
    /// Appends to the shared log file, so entries written earlier in the run are kept.
    /// </summary>
    public static Logger log = new Logger(true);
  }
}
