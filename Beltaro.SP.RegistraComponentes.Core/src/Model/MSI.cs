/*
 * Installer package entry of the component list; like EXE it has Acao names and Arguments, plus a
 * Guid string.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    using System.Collections.Generic;

    public class MSI
    {
        public List<string> Acao { get; set; }
        public string Arguments { get; set; }
        public string Nome { get; set; }
        public string CaminhoOrigem { get; set; }
        public string CaminhoDestino { get; set; }
        public string Guid { get; set; }
        public Ambiente Ambiente { get; set; }

    }
}
