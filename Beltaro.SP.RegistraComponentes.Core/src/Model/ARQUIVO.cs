/*
 * Plain file entry of the component list: action names, name, source and destination paths, and
 * environment.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    using System.Collections.Generic;

    public class ARQUIVO
    {       
        public List<string> Acao { get; set; }
        public string Nome { get; set; }
        public string CaminhoOrigem { get; set; }
        public string CaminhoDestino { get; set; }
        public Ambiente Ambiente { get; set; }
      
    }
}
