/*
 * DLL entry of the component list; ExecutarAcao invokes each Acao string as a public method name
 * on the component service, with this object, in list order.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    using System.Collections.Generic;

    public class DLL
    {
        public List<string> Acao { get; set; }
        public string TipoRegistro { get; set; }
        public string TipoInstalacao { get; set; }
        public string Nome { get; set; }
        public string CaminhoOrigem { get; set; }
        public string CaminhoDestino { get; set; }
        public Ambiente Ambiente { get; set; }
        public DadosRegistry DadosRegistry { get; set; }


    }
    
}
