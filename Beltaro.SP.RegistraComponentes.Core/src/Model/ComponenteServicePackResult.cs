/*
 * Outcome of a component service action: Resultado is the success flag, MensagemErro the error
 * texts, and ComponenteServicePack the service that ran it.
 */
using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    public class ComponenteServicePackResult
    {
        [DataMember]
        public bool Resultado { get; set; }

        [DataMember]
        public List<string> MensagemErro { get; set; }

        [DataMember]
        public ComponenteServices ComponenteServicePack { get; set; }
    }
}
