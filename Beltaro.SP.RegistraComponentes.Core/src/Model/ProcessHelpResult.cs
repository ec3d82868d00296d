/*
 * Outcome of running a process through ProcessHelp: Resultado is the success flag and MensagemErro
 * holds the error texts, which DllServices copies into its own result when RegAsm or regsvr32
 * fails. The ProcessHelp property holds the helper object.
 */
using Beltaro.SP.RegistraComponentes.Core.Util;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beltaro.SP.RegistraComponentes.Core.Model
{
    public class ProcessHelpResult
    {
        private bool _Resultado;
        private List<string> _MensagemErro;
        private ProcessHelp _ProcessHelp;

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
        public ProcessHelp ProcessHelp
        {
            get { return _ProcessHelp; }
            set { _ProcessHelp = value; }
        }
    }
}
