/*
 * Outcome of a RegAsm registration: Resultado tells whether it succeeded, MensagemErro holds the
 * error texts, and RegistroDllRegAsm holds the registration object involved. Each property wraps a
 * private field, so a new instance starts with false and two nulls.
 */
using Beltaro.SP.RegistraComponentes.Core.RegAsm;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    public class RegistroDllRegAsmResult
    {
        private bool _Resultado;
        private List<string> _MensagemErro;
        private RegistroDllRegAsm _RegistroDllRegAsm;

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
        public RegistroDllRegAsm RegistroDllRegAsm
        {
            get { return _RegistroDllRegAsm; }
            set { _RegistroDllRegAsm = value; }
        }

    }
}
