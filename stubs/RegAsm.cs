// Substituição (stand-in) do RegAsm.exe do .NET Framework, que não existe no Mono.
// "RegAsm.exe [/u] <arquivo> [/codebase]": confere que o arquivo existe e é um assembly .NET e
// informa os tipos públicos registrados ou removidos; senão, erro em stderr e código diferente de 0.
using System;
using System.Linq;
using System.Reflection;

class RegAsm
{
    static int Main(string[] args)
    {
        bool remover = args.Any(a => a.ToLower() == "/u");
        // As opções são "/palavra"; o arquivo é o outro argumento (caminho do Windows ou do Linux).
        string arquivo = args.FirstOrDefault(a => !a.StartsWith("/") || a.IndexOf('/', 1) > 0);
        if (arquivo == null)
        {
            Console.Error.WriteLine("RegAsm : erro: informe o arquivo do assembly.");
            return 100;
        }
        string caminho = arquivo.Replace('\\', '/');
        try
        {
            int tipos = Assembly.LoadFrom(caminho).GetExportedTypes().Length;
            Console.WriteLine(remover
                ? $"RegAsm : {tipos} tipo(s) de {arquivo} removido(s) do registro com sucesso."
                : $"RegAsm : {tipos} tipo(s) de {arquivo} registrado(s) com sucesso.");
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"RegAsm : erro: não foi possível carregar {arquivo}: {ex.Message}");
            return 100;
        }
    }
}
