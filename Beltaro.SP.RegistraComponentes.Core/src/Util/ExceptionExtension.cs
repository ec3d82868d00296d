/*
 * Flattens an exception and its InnerException chain, outermost first. Each message has two fixed
 * wrapper phrases and trailing whitespace removed. GetCompleteExceptionMessage joins the messages
 * into one newline-separated string, while GetExceptionMessages collects them into a list and
 * skips any that end up empty.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using System;
  using System.Collections.Generic;

  public static class ExceptionExtension
  {
    public static string GetCompleteExceptionMessage(this Exception source)
    {
      string message = string.Empty;

      Action<Exception> concat = null;

      concat = e =>
      {
        if (e != null)
        {
          // The separator goes only between entries: outer "A" with inner "B" gives "A\nB". A
          // message that is empty after stripping still adds its "\n".
          message += (message != string.Empty ? "\n" : "") + e.Message
            .Replace("An error occurred while executing the command definition.", "")
            .Replace("See the inner exception for details.", "")
            .TrimEnd();
          concat(e.InnerException);
        }
      };

      concat(source);

      return message;
    }

    public static List<string> GetExceptionMessages(this Exception source)
    {
      return GetExceptionMessages(source, null);
    }

    public static List<string> GetExceptionMessages(this Exception source, List<string> initialMessages = null)
    {
      var messages = new List<string>();

      // When a list is passed in, messages are appended to that same list and it is the one
      // returned, so the caller's list is changed.
      if (initialMessages != null)
        messages = initialMessages;

      Action<Exception> concat = null;

      concat = e =>
      {
        if (e != null)
        {
          var msg = e.Message
            .Replace("An error occurred while executing the command definition.", "")
            .Replace("See the inner exception for details.", "")
            .TrimEnd();

          // Messages that were only wrapper text are dropped, so a two-level chain can yield a
          // single entry.
          if (!string.IsNullOrEmpty(msg))
            messages.Add(msg);
          concat(e.InnerException);
        }
      };

      concat(source);

      return messages;
    }
  }
}
