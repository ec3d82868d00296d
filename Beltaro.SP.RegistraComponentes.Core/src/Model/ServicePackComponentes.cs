/*
 * Root object deserialized from the ServicePackJson setting in Ambiente: the DLL, EXE, MSI and
 * file entry lists plus Assets, DataDeCriacao and Versao.
 */
namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    using System.Collections.Generic;

    public class ServicePackComponentes
    {
        public string Assets { get; set; }
        public string DataDeCriacao { get; set; }
        public List<DLL> DLL { get; set; }
        public List<EXE> EXE { get; set; }
        public List<MSI> MSI { get; set; }
        public List<ARQUIVO> ARQUIVOS { get; set; }
        public double Versao { get; set; }
    }
}
