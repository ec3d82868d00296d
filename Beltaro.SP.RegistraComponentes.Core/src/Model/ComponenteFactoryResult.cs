/*
 * Carries the outcome of building a component service. Resultado tells whether it worked,
 * MensagemErro holds the error texts, and ComponenteServicePack holds the service object. Each
 * property only reads and writes its own private field.
 */
using Beltaro.SP.RegistraComponentes.Core.Interfaces;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    public class ComponenteFactoryResult
    {
        private bool _Resultado;
        private List<string> _MensagemErro;
        private ComponenteServices _ComponenteServicePack;

        [DataMember]
        public bool Resultado
        {
            get { return _Resultado; }
            set { _Resultado = value; }
        }

        [DataMember]
        public List<string> MensagemErro
        {
            get { return _MensagemErro; }
            set { _MensagemErro = value; }
        }

        [DataMember]
        public ComponenteServices ComponenteServicePack
        {
            get { return _ComponenteServicePack; }
            set { _ComponenteServicePack = value; }
        }
    }
}
