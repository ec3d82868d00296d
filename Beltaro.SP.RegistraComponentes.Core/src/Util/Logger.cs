namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using System;
  using System.IO;
  using System.Reflection;
  using System.Text;

  /// <summary>
  /// Simple log class for write log into file.
  /// </summary>
  public class Logger
  {
    private enum LogLevel { TRACE, INFO, DEBUG, WARNING, ERROR, FATAL };

    private string DatetimeFormat;
    private string Filename;

    /// <summary>
    /// Logger constructor
    /// </summary>
    /// <param name="append">Set this paramater to true for writing into the existing one or false for overwrite.</param>
    public Logger(bool append = false)
    {
      this.DatetimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
      // The file name is relative, so the log lands in the process's current directory, not beside
      // the assembly.
      Filename = Assembly.GetExecutingAssembly().GetName().Name + ".log";
      var message = Filename + " is created.";
      // Only a missing file or append false writes this header in overwrite mode, truncating
      // earlier entries; with append true on an existing file nothing is written.
      if (!File.Exists(this.Filename))
      {
        WriteLine(DateTime.Now.ToString(this.DatetimeFormat) + " " + message, false);
      }
      else
      {
        if (!append)
          WriteLine(DateTime.Now.ToString(this.DatetimeFormat) + " " + message, false);
      }
    }

    /// <summary>
    /// To Write with DEBUG level
    /// </summary>
    /// <param name="text">Log text</param>
    public void Debug(string text)
    {
      this.WriteFormattedLog(LogLevel.DEBUG, text);
    }

    /// <summary>
    /// To Write with ERROR level
    /// </summary>
    /// <param name="text">Log text</param>
    public void Error(string text)
    {
      this.WriteFormattedLog(LogLevel.ERROR, text);
    }

    /// <summary>
    /// To Write with FATAL level
    /// </summary>
    /// <param name="text">Log text</param>
    public void Fatal(string text)
    {
      this.WriteFormattedLog(LogLevel.FATAL, text);
    }

    /// <summary>
    /// To Write with INFO level
    /// </summary>
    /// <param name="text">Log text</param>
    public void Info(string text)
    {
      this.WriteFormattedLog(LogLevel.INFO, text);
    }

    /// <summary>
    /// To Write with TRACE level
    /// </summary>
    /// <param name="text">Log text</param>
    public void Trace(string text)
    {
      this.WriteFormattedLog(LogLevel.TRACE, text);
    }

    /// <summary>
    /// To Write with WARNING level
    /// </summary>
    /// <param name="text">Log text</param>
    public void Warning(string text)
    {
      this.WriteFormattedLog(LogLevel.WARNING, text);
    }

    /// <summary>
    /// Write the final log text
    /// </summary>
    /// <param name="level">The <see cref="LogLevel"/> value.</param>
    /// <param name="text">Log text</param>
    private void WriteFormattedLog(LogLevel level, string text)
    {
      string pretext;
      // Every prefix is padded to the same width so messages line up in columns.
      switch (level)
      {
        case LogLevel.TRACE:
          pretext = DateTime.Now.ToString(this.DatetimeFormat) + " [TRACE]   ";
          break;
        case LogLevel.INFO:
          pretext = DateTime.Now.ToString(this.DatetimeFormat) + " [INFO]    ";
          break;
        case LogLevel.DEBUG:
          pretext = DateTime.Now.ToString(this.DatetimeFormat) + " [DEBUG]   ";
          break;
        case LogLevel.WARNING:
          pretext = DateTime.Now.ToString(this.DatetimeFormat) + " [WARNING] ";
          break;
        case LogLevel.ERROR:
          pretext = DateTime.Now.ToString(this.DatetimeFormat) + " [ERROR]   ";
          break;
        case LogLevel.FATAL:
          pretext = DateTime.Now.ToString(this.DatetimeFormat) + " [FATAL]   ";
          break;
        default:
          pretext = "";
          break;
      }
      WriteLine(pretext + text, true);
    }

    /// <summary>
    /// Write the line of log text
    /// </summary>
    /// <param name="text">The final log text.</param>
    private void WriteLine(string text, bool append = true)
    {
      // A writer is opened and closed per line, so each entry is flushed at once but concurrent
      // writers may collide on the file.
      using (StreamWriter outputFile = new StreamWriter(Filename, append, Encoding.UTF8))
      {
        // An empty string still opens the file, which truncates it when append is false.
        if (text != "")
          outputFile.WriteLine(text);
      }
    }
  }
}
