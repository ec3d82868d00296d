/*
 * Caches component service objects by type name so that each name gets one shared instance per
 * factory. RetornarComponenteServicePack returns the cached object if it has one; otherwise it
 * builds one of four known types and stores it first. The method does not throw: any error is
 * turned into a ComponenteFactoryResult with Resultado false and the messages from
 * GetExceptionMessages, and the outermost message is written to the log.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Factory
{
  using Beltaro.SP.RegistraComponentes.Core.Interfaces;
  using Beltaro.SP.RegistraComponentes.Core.Model;
  using Beltaro.SP.RegistraComponentes.Core.TiposComponentesServicePack;
  using Beltaro.SP.RegistraComponentes.Core.Util;
  using System;
  using System.Collections.Generic;

  public class ComponenteFactory
  {
    private ComponenteServices _componenteServicePack;
    /// <summary>
    /// Holds instances by the exact, case-sensitive name that was requested, so "dllservices" is
    /// not found and falls through to the switch's error case.
    /// </summary>
    private Dictionary<string, ComponenteServices> componentesServicePack = new Dictionary<string, ComponenteServices>();
    private Logger log = new Logger(true);

    public Int32 ObjectCount()
    {
      return componentesServicePack.Count;

    }

    public ComponenteFactoryResult RetornarComponenteServicePack(string name)
    {
      ComponenteFactoryResult retorno = new ComponenteFactoryResult() { Resultado = true };

      try
      {
        // A null name makes ContainsKey throw ArgumentNullException, which lands in the catch
        // below like an unknown name.
        if (componentesServicePack.ContainsKey(name))
        {
          retorno.ComponenteServicePack = componentesServicePack[name];
        }
        else
        {
          // Only these four literal names create objects; each new instance is added to the cache
          // before it is returned, so the next call for that name gets the same object.
          switch (name)
          {
            case "DllServices":
              _componenteServicePack = new DllServices();
              componentesServicePack.Add("DllServices", _componenteServicePack);
              break;
            case "ArquivoServices":
              _componenteServicePack = new ArquivoServices();
              componentesServicePack.Add("ArquivoServices", _componenteServicePack);
              break;
            case "ExeServices":
              _componenteServicePack = new ExeServices();
              componentesServicePack.Add("ExeServices", _componenteServicePack);
              break;
            case "MsiServices":
              _componenteServicePack = new MsiServices();
              componentesServicePack.Add("MsiServices", _componenteServicePack);
              break;
            default:
              // Thrown only to reach the catch below, which turns it into a failed result instead
              // of letting it escape.
              throw new Exception($"O Tipo de Objeto :{name} não existe ou não foi encontrado.");
          }
          retorno.ComponenteServicePack = _componenteServicePack;
        }
      }
      catch (Exception ex)
      {
        retorno.Resultado = false;
        retorno.MensagemErro = ex.GetExceptionMessages();
        // Logs only the first entry, the outermost exception's message; any inner messages stay in
        // MensagemErro.
        log.Error(retorno.MensagemErro[0]);
      }

      return retorno;
    }
  }
}
