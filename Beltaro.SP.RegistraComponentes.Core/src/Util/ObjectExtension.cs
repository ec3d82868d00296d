/*
 * Static helpers for reading app settings, walking linked chains lazily, extracting exception
 * text, DataContract JSON serialization, and blocking HTTP POST and GET calls. The HTTP helpers
 * return the response body, or null on any failure; on failure they put an error text built from
 * the innermost exception into the shared static sError, which callers read afterwards.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Util
{
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.IO;
  using System.Linq;
  using System.Net.Http;
  using System.Runtime.Serialization.Json;
  using System.Text;

  public static class ObjectExtension
  {
    /// <summary>
    /// Written only by the HTTP helpers when they fail and never cleared on success, so it keeps
    /// the last failure text across calls and callers.
    /// </summary>
    public static string sError { get; set; }

    /// <summary>
    /// A missing key and an empty value both return string.Empty, so callers cannot tell the two
    /// cases apart.
    /// </summary>
    public static string GetAppSetting(Configuration config, string key)
    {
      KeyValueConfigurationElement element = config.AppSettings.Settings[key];
      if (element != null)
      {
        string value = element.Value;
        return (!string.IsNullOrEmpty(value)) ? value : string.Empty;
      }
      return string.Empty;
    } // End Function GetAppSetting

    public static IEnumerable<TSource> FromHierarchy<TSource>(this TSource source,
    Func<TSource, TSource> nextItem, Func<TSource, bool> canContinue)
    {

      // Lazy: source is yielded first, and nextItem runs only when enumeration moves past the
      // current item. The sequence stops at the first item that fails canContinue.
      for (var current = source; canContinue(current); current = nextItem(current))
      {
        yield return current;
      }
    }

    public static IEnumerable<TSource> FromHierarchy<TSource>
     (this TSource source, Func<TSource, TSource> nextItem) where TSource : class
    {
      // Suited to null-terminated chains, such as an exception followed by its InnerException
      // links until null.
      return FromHierarchy(source, nextItem, s => s != null);
    }

    public static string GetaAllMessages(this Exception exception)
    {
      // Yields the outermost message first, joined with Environment.NewLine.
      var messages = exception.FromHierarchy(ex => ex.InnerException)
                              .Select(ex => ex.Message);

      return string.Join(Environment.NewLine, messages);
    }

    /// <summary>
    /// Retorna mensagem de excessão
    /// </summary>
    public static string RetornaMsgExcessao(Exception ex)
    {
      var msg = "";

      try
      {
        // Recurses down to the innermost exception and returns only its message: outer "A"
        // wrapping "B" returns "B".
        if (ex.InnerException != null)
        {
          msg = RetornaMsgExcessao(ex.InnerException);
        }
        else
        {
          msg = ex.Message;
        }
      }
      catch
      {
        // Falls back to this exception's own message.
        msg = ex.Message;
      }

      return msg;
    }

    public static string RemoverAcentos(string input)
    {
      // Null input also returns "", never null.
      if (string.IsNullOrEmpty(input)) return "";
      byte[] tempBytes;
      tempBytes = ASCIIEncoding.GetEncoding("iso-8859-8").GetBytes(input);
      string asciiStr = ASCIIEncoding.UTF8.GetString(tempBytes);
      return asciiStr;
    }

    public static string JsonSerializer<T>(T t)
    {
      // Uses the contract of the static type T, not the runtime type of t.
      var ser = new DataContractJsonSerializer(typeof(T));
      var stream = new MemoryStream();
      ser.WriteObject(stream, t);
      var jsonString = Encoding.UTF8.GetString(stream.ToArray());
      stream.Close();
      return jsonString;
    }

    public static T JsonDeserialize<T>(this string jsonString)
    {
      // The text goes through RemoverAcentos before it is parsed, so the serializer reads the
      // re-encoded string.
      jsonString = RemoverAcentos(jsonString);
      var ser = new DataContractJsonSerializer(typeof(T));
      var stream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
      T t = (T)ser.ReadObject(stream);
      return t;
    }

    public static string ObterRetornoApiPost(string baseUrl, string jsonEnvio, string methodToInvoke)
    {
      using (var client = new HttpClient())
      {
        string responseString = "";

        try
        {
          var content = new StringContent(jsonEnvio, Encoding.UTF8, "application/json");
          client.BaseAddress = new Uri(baseUrl);

          // .Result blocks the calling thread until the response arrives; methodToInvoke is
          // resolved against BaseAddress.
          HttpResponseMessage response = client.PostAsync(methodToInvoke, content).Result;

          // On a non-success status, EnsureSuccessStatusCode throws HttpRequestException, which
          // the catch below turns into a null return.
          if (response.IsSuccessStatusCode)
            responseString = response.Content.ReadAsStringAsync().Result;
          else
            response.EnsureSuccessStatusCode();

          responseString = RemoverAcentos(responseString);

          return responseString;
        }
        catch (Exception ex)
        {
          try
          {
            // Adds only the innermost exception's message to the fixed prefix.
            sError = "Ocorreu um erro ao tentar se comunicar com MID-e Client! \n" + ObjectExtension.RetornaMsgExcessao(ex);
          }
          catch
          {
            sError = "Ocorreu um erro ao tentar se comunicar com MID-e Client!";
          }

          return null;
        }
      }
    }

    public static string ObterRetornoApiGet(string baseUrl, string jsonEnvio, string methodToInvoke)
    {
      string responseString = "";
      using (var client = new HttpClient())
      {
        try
        {
          var content = new StringContent(jsonEnvio, Encoding.UTF8, "application/json");
          client.BaseAddress = new Uri(baseUrl);

          // The request URI is the absolute string baseUrl + "/" + methodToInvoke, for example
          // "base" and "metodo" give "base/metodo".
          HttpResponseMessage response = client.GetAsync(baseUrl + "/" + methodToInvoke).Result;

          if (response.IsSuccessStatusCode)
            responseString = response.Content.ReadAsStringAsync().Result;
          else
            response.EnsureSuccessStatusCode();

          responseString = RemoverAcentos(responseString);
          return responseString;
        }
        catch (Exception ex)
        {
          try
          {
            sError = "Ocorreu um erro ao tentar se comunicar com MID-e Client! \n" + ObjectExtension.RetornaMsgExcessao(ex);
          }
          catch
          {
            sError = "Ocorreu um erro ao tentar se comunicar com MID-e Client!";
          }

          return null;
        }
      }
    }
  }
}
