/*
 * Runs a command line through cmd.exe with no window and captures its standard output and error.
 * It waits for the process to exit, then reports the outcome in a ProcessHelpResult. The output,
 * error text and exit code are echoed to the console and written to the log at INFO level.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using Beltaro.SP.RegistraComponentes.Core.Model;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;

  public class ProcessHelp
  {
    private Logger logger = new Logger(true);

    /// <summary>
    /// Executa comando do Bat
    /// </summary>
    public ProcessHelpResult ExecuteCommand(string command)
    {
      ProcessHelpResult processHelpResult = new ProcessHelpResult();
      processHelpResult.Resultado = true;
      // The result carries a reference back to this helper instance.
      processHelpResult.ProcessHelp = this;
      processHelpResult.MensagemErro = new List<string>();

      // /c makes cmd exit once the command finishes. The command text is passed to the shell
      // unchanged, so cmd interprets its quoting, & and pipes.
      ProcessStartInfo processInfo = new ProcessStartInfo("cmd.exe", "/c " + command);
      processInfo.CreateNoWindow = true;
      processInfo.UseShellExecute = false;
      processInfo.RedirectStandardError = true;
      processInfo.RedirectStandardOutput = true;
      processInfo.WindowStyle = ProcessWindowStyle.Hidden;

      Process process = Process.Start(processInfo);

      // *** Read the streams *** 
      var errorReader = process.StandardError.ReadToEndAsync();
      // stderr is drained asynchronously while stdout is read synchronously, so a child that fills
      // either pipe cannot block waiting for the other to be read.
      string output = process.StandardOutput.ReadToEnd();
      string error = errorReader.Result;
      // Runs only after both streams are drained, which makes ExitCode available.
      process.WaitForExit();

      // Resultado turns false on a nonzero exit code; stderr text, when there is any, is the
      // message.
      if (!string.IsNullOrEmpty(error))
      {
        processHelpResult.MensagemErro.Add(error);
      }
      processHelpResult.Resultado = process.ExitCode == 0;

      int exitCode = process.ExitCode;
      Console.WriteLine("output>>" + (String.IsNullOrEmpty(output) ? "(none)" : output));
      logger.Info("output>>" + (String.IsNullOrEmpty(output) ? "(none)" : output));
      Console.WriteLine("error>>" + (String.IsNullOrEmpty(error) ? "(none)" : error));
      logger.Info("error>>" + (String.IsNullOrEmpty(error) ? "(none)" : error));
      Console.WriteLine("ExitCode: " + exitCode.ToString());
      logger.Info("ExitCode: " + exitCode.ToString());
      // Releases the process handle; the exit code was already copied into exitCode.
      process.Close();

      return processHelpResult;
    }
  }
}
