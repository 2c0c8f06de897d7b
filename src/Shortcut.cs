/*
 * Builds a Windows shortcut file through dynamic calls on a COM object, so member names are only
 * checked at run time.
 */
using System;

namespace Instalador
{
    public class Shortcut
    {
        // Cria o atalho .lnk pelo objeto COM do Windows Script Host; argumentos nulos ficam sem valor
        public static void Create(string caminho, string alvo, string argumentos, string diretorioTrabalho, string descricao, string teclaAtalho, string icone)
        {
            // Passing true makes GetTypeFromProgID throw when the ProgID is not registered, rather
            // than return null.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
            dynamic atalho = shell.CreateShortcut(caminho);
            if (alvo != null) atalho.TargetPath = alvo;
            if (argumentos != null) atalho.Arguments = argumentos;
            if (diretorioTrabalho != null) atalho.WorkingDirectory = diretorioTrabalho;
            if (descricao != null) atalho.Description = descricao;
            if (teclaAtalho != null) atalho.Hotkey = teclaAtalho;
            if (icone != null) atalho.IconLocation = icone;
            // The shortcut file is written only here; CreateShortcut just returns an object for
            // that path.
            atalho.Save();
        }
    }
}
