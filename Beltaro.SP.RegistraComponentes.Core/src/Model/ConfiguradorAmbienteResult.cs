/*
 * Outcome of setting up the environment: Resultado tells whether it worked, MensagemErro lists the
 * error texts, and Ambiente holds the resulting environment object. The properties only pass
 * values to and from their private fields.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    public class ConfiguradorAmbienteResult
    {
        private bool _Resultado;
        private List<string> _MensagemErro;
        private Ambiente _Ambiente;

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
        public Ambiente Ambiente
        {
            get { return _Ambiente; }
            set { _Ambiente = value; }
        }
       
    }
}
