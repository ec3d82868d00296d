/*
 * Executable entry of the component list, with Acao names, an Arguments string, name, paths and
 * environment.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    using System.Collections.Generic;

    public class EXE
    {      
        public List<string> Acao { get; set; }
        public string Arguments { get; set; }       
        public string Nome { get; set; }
        public string CaminhoOrigem { get; set; }
        public string CaminhoDestino { get; set; }
        public Ambiente Ambiente { get; set; }
    
    }
}
