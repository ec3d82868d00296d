namespace Beltaro.SP.RegistraComponentes.Core.Interfaces
{
    using System;
    using Util;
    using Model;
    using System.Reflection;

    /// <summary>
    /// Contem todos os metodos que deverão ser implementados pelos Comnponentes do sericePack.
    /// </summary>
    public abstract class ComponenteServices
    {
        public Ambiente Ambiente = new Ambiente();
        private Logger log = new Logger(append: true);

        /// <summary>
        /// Each instance re-reads the settings and the JSON. On failure the field keeps a new
        /// Ambiente with every property null, and no error is raised.
        /// </summary>
        protected ComponenteServices()
        {
            var retorno = Ambiente.RetornarPropriedadesDoAmbiente();

            if (retorno.Resultado)
            {
                Ambiente = retorno.Ambiente;
            }
        }

        /// <summary>
        /// Copia o DLL.
        /// </summary>
        /// <param name="dll">Objeto que contém as informações sobre a comonente .dll.</param>
        /// <exception cref="Exception">pode lanca uma excessão caso não for possivel copiar o .dll.</exception>

        public ComponenteServicePackResult Copiar(dynamic dll)
        {
            var result = new ComponenteServicePackResult();
            result.Resultado = true;
            result.ComponenteServicePack = this;
            // Copiar always overwrites the item's Ambiente, whereas ExecutarAcao fills it only
            // when it is null.
            dll.Ambiente = Ambiente;
            try
            {
                FileUtil.CopiarArquivo(dll);
            }
            catch (Exception ex)
            {
                ex = new Exception($"Não foi possível executar a Acão devido ao seguinte erro: {ex.Message}.");
                result.Resultado = false;
                result.MensagemErro = ex.GetExceptionMessages();
                log.Error(result.MensagemErro[0]);
            }

          return result;
        }
    
        /// <summary>
        /// Deleta o DLL do seu diretório de destino; um arquivo que não existe não é erro.
        /// </summary>
        /// <param name="dll">Objeto que contém as informações sobre a comonente .dll.</param>
        /// <returns>Resultado false com a mensagem caso não for possivel deletar o .dll.</returns>
        public ComponenteServicePackResult Deletar(dynamic dll)
        {
            var result = new ComponenteServicePackResult();
            result.Resultado = true;
            result.ComponenteServicePack = this;
            dll.Ambiente = Ambiente;
            try
            {
                string caminhoDestino = FileUtil.RetornarCaminhoCompletoComponente(dll.Nome, dll.CaminhoDestino, dll.Ambiente);
                if (FileUtil.ArquivoExiste(caminhoDestino))
                    System.IO.File.Delete(caminhoDestino);
            }
            catch (Exception ex)
            {
                ex = new Exception($"Não foi possível executar a Acão devido ao seguinte erro: {ex.Message}.");
                result.Resultado = false;
                result.MensagemErro = ex.GetExceptionMessages();
                log.Error(result.MensagemErro[0]);
            }

            return result;
        }
        
        /// <summary>
        /// Executa a Acão da Instalação.
        /// </summary>
        /// <param name="objeto">Objeto que gera uma Acao.</param>
        /// <exception cref="Exception">pode lanca uma excessão caso não for possivel gerar a Acão solicitada.</exception>
        public ComponenteServicePackResult ExecutarAcao(dynamic objeto)
        {
            // This line is outside the try, so an object without Ambiente or Acao throws a binder
            // exception to the caller.
            if (objeto.Ambiente == null)
            {
                objeto.Ambiente = Ambiente;
            }

            string acao = string.Empty;

            var result = new ComponenteServicePackResult
            {
                Resultado = true,
                ComponenteServicePack = this
            };
            try
            {
                // Actions run in list order. Copiar reports its own failures without throwing, so
                // result keeps the first failed result and a later success does not hide it.
                foreach (var acaoItem in objeto.Acao)
                {
                    acao = (string)acaoItem;

                    if (string.IsNullOrEmpty(acao)) continue;

                    var tipo = GetType();
                    // The lookup is public and case-sensitive on the runtime type. The method must
                    // take one argument and return ComponenteServicePackResult. An unknown name
                    // gives null and fails at Invoke.
                    var metodo = tipo.GetMethod(acao);

                    var resultadoAcao = (ComponenteServicePackResult)metodo.Invoke(this, new object[] { objeto });
                    if (result.Resultado)
                        result = resultadoAcao;
                }
            }
            catch (Exception ex)
            {
                // Invoke wraps a method's exception in TargetInvocationException, so
                // InnerException holds the real cause.
                ex = new Exception($"Não foi possível executar a Acão : {acao} devido ao seguinte erro: {ex.InnerException}. Verifique se a acao informada existe no arquivo ServicePackComponentes.json");

                // Actions that already ran are not undone.
                result.Resultado = false;
                result.MensagemErro = ex.GetExceptionMessages(result.MensagemErro);
            }

            return result;
        }
    }
}
