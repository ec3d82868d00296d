using System;
using System.Collections.Generic;
using System.IO;
using Beltaro.SP.RegistraComponentes.Core.Model;
using System.Diagnostics;

namespace Beltaro.SP.RegistraComponentes.Core.Util
{
    public class FileUtil
    {
        // Instância estática do logger.
        private static Logger logger = new Logger(true);

        // Lista de processos que estão travando o último arquivo que tentamos acessar.
        private static List<Process> LastProcessList;
        
        /// <summary>
        /// Método que copia o arquivo para o seu setado local antigo.
        /// </summary>
        /// <param name="componente">Componente a ser copiado.</param>
        public static void CopiarArquivo(dynamic componente)
        {
            // Variáveis com o caminho dos arquivos de origem e destino.
            string caminhoOrigem = FileUtil.RetornarCaminhoCompletoComponente(componente.Nome, componente.CaminhoOrigem, componente.Ambiente);
            // Source and destination use the same component name and environment; only the
            // configured folder differs, so both must map through the keyword rules below.
            string caminhoDestino = FileUtil.RetornarCaminhoCompletoComponente(componente.Nome, componente.CaminhoDestino, componente.Ambiente);
            
            try
            {
                // Verifica se os arquivos existem.
                if (FileUtil.ArquivoExiste(caminhoOrigem) && FileUtil.ArquivoExiste(caminhoDestino))
                {
                    FileInfo info = new FileInfo(caminhoDestino);

                    // Atributo para sobrescrever o arquivo caso ele seja somente leitura.
                    info.IsReadOnly = false;
                    // The destination is opened for writing in append mode, so a file that
                    // cannot be written fails here and is left unchanged if File.Copy then fails.
                    using (StreamWriter writer = new StreamWriter(caminhoDestino, true))
                    {
                        writer.Flush();
                        writer.Close();
                        writer.Dispose();
                    }

                    // Copia o arquivo para o local desejado e sobrescreve arquivos existentes.
                    File.Copy(caminhoOrigem, caminhoDestino, true);
                    System.Console.WriteLine(String.Format("O arquivo foi copiado com sucesso [{0:S}].", caminhoDestino));
                    FileUtil.logger.Info(String.Format("O arquivo foi copiado com sucesso [{0:S}].", caminhoDestino));
                }
                // Verifica se ocorreu problema ao encontrar arquivo de origem, que não deve ser modificado.
                else if (FileUtil.ArquivoExiste(caminhoOrigem))
                {
                    // Copia o arquivo para o local desejado e sobrescreve arquivos existentes.
                    File.Copy(caminhoOrigem, caminhoDestino, true);
                    System.Console.WriteLine(String.Format("O arquivo não existia no diretório mais foi copiado com sucesso [{0:S}].", caminhoDestino));
                    FileUtil.logger.Info(String.Format("O arquivo não existia no diretório mais foi copiado com sucesso [{0:S}].", caminhoDestino));
                }
                else
                {
                    System.Console.WriteLine(String.Format("O arquivo não precisa ser copiado pois não existe no diretório de origem [{0:S}].", caminhoDestino));
                    FileUtil.logger.Info(String.Format("O arquivo não precisa ser copiado pois não existe no diretório de origem [{0:S}].", caminhoDestino));
                }
                
            }
            // Prepara para lançar uma exceção caso alguma exceção ocorra aqui.
            catch(Exception e)
            {
                // Runs only after a failure and reports which processes hold the destination; the
                // path is the destination, not the source, because that is the file being
                // overwritten.
                LastProcessList = ProcessUtil.LockFinder(caminhoDestino);
                List<string> lista = ProcessUtil.RefresData(LastProcessList);

                // Monta uma string com os processos que são responsáveis por travar o arquivo
                string processes = string.Empty;
                foreach (string s in lista)
                {
                    processes += s + Environment.NewLine;
                }                

                // An empty process list yields a plain period, so the message reads the same
                // whether or not lock holders were found.
                string finalmsg = string.IsNullOrEmpty(processes) ? "." : ". Os seguintes processos estão usando o arquivo: " + processes;
                FileUtil.logger.Error("Não foi possível copiar o arquivo: " + componente.Nome + " devido ao seguinte erro: " + e.Message + finalmsg);
                // The original exception type and stack are not kept; callers only receive its
                // message inside a general Exception.
                throw new Exception("Não foi possível copiar o arquivo: " + componente.Nome + " devido ao seguinte erro: " + e.Message + finalmsg);
            }
        }
        
        /// <summary>
        /// Método que verifica se os arquivos existem.
        /// </summary>
        /// <param name="Arquivo">Endereço do arquivo.</param>
        /// <returns>true if it exists, false otherwise.</returns>
        public static bool ArquivoExiste(string Arquivo)
        {
            /* Passo 1: Verifica se o arquivo existe no local setado. */
            if (File.Exists(Arquivo))
            {
                System.Console.WriteLine(String.Format("O arquivo existe no diretório [{0:S}].", Arquivo));
                FileUtil.logger.Info(String.Format("O arquivo existe no diretório [{0:S}].", Arquivo));
                return true;
            }
            else
            {
                System.Console.WriteLine(String.Format("O arquivo não existe no diretório [{0:S}].", Arquivo));
                FileUtil.logger.Info(String.Format("O arquivo não existe no diretório [{0:S}].", Arquivo));
                return false;
            }
        }

        /// <summary>
        /// Método para retornar caminho completo para o componente levando em consideração sua pasta e seu parentesco.
        /// </summary>
        /// <param name="componente">Nome do componente</param>
        /// <param name="diretorio">Modelo de diretório com outros valores a substituir</param>
        /// <param name="ambiente">Ambiente com os diretórios de instalação</param>
        /// <returns>Retorna caminho montado para o componente.</returns>
        public static string RetornarCaminhoCompletoComponente(string componente, string diretorio, Ambiente ambiente)
        {
            // Both arguments must be non-empty; the folder is checked first, so when both are
            // empty only its error is reported.
            if(string.IsNullOrEmpty(diretorio))
            {                
                logger.Warning("O diretório de destino do componente não pode ser vazio ou nulo.");
                throw new ArgumentNullException("O diretório de destino do componente não pode ser vazio ou nulo.");
            }
            else if(string.IsNullOrEmpty(componente))
            {
                logger.Warning("O nome do componente não pode ser vazio ou nulo.");
                throw new ArgumentNullException("O nome do componente não pode ser vazio ou nulo.");
            }

            string dirTemp = "";
            
            // Order matters: paths naming both a root keyword and LINXPOS must be tested before
            // the single-keyword branches, or "SERVICEPACK\LINXPOS" would fall into the plain
            // Modules branch. Matching is case-insensitive and by substring, so any folder name
            // containing these words qualifies.
            if (diretorio.ToUpper().Contains("SERVICEPACK") && diretorio.ToUpper().Contains("LINXPOS"))
            {
                dirTemp = Path.Combine(ambiente.ServicePackDir, @"Modules\LINXPOS");
                return Path.Combine(dirTemp, componente);
            }
            else if (diretorio.ToUpper().Contains("USERPROGRAMS") && diretorio.ToUpper().Contains("LINXPOS"))
            {
                dirTemp = Path.Combine(ambiente.ServicePackDir, @"Modules\LINXPOS");
                return Path.Combine(dirTemp, componente);
            }
            else if (diretorio.ToUpper().Contains("SERVICEPACK") || diretorio.ToUpper().Contains("USERPROGRAMS"))
            {
                dirTemp = Path.Combine(ambiente.ServicePackDir, "Modules");
                return Path.Combine(dirTemp, componente);
            }
            else if (diretorio.ToUpper().Contains("SHARED"))
            {
                dirTemp = ambiente.CommonFilesSharedDir;
                return Path.Combine(dirTemp, componente);
            }
            else if (diretorio.ToUpper().Contains("LINXPOS"))
            {
                dirTemp = ambiente.CommonFilesBeltaroPosDir;
                return Path.Combine(dirTemp, componente);
            }
            // diretório padrão (não foi possível mapear o diretório)
            else
            {
                return Path.Combine(dirTemp, componente);
            }

        }
    }
}
