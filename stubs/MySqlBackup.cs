// Substituto do MySqlBackup (MySqlBackup.NET, que o NuGet não serve aqui): só o que o instalador
// chama. ImportFromFile executa os comandos do dump na conexão do comando pelo MySqlScript do MySql.Data.
using System;
using System.IO;

namespace MySql.Data.MySqlClient
{
    public class MySqlBackup : IDisposable
    {
        MySqlCommand comando;

        public MySqlBackup(MySqlCommand cmd)
        {
            comando = cmd;
        }

        public void ImportFromFile(string arquivo)
        {
            new MySqlScript(comando.Connection, File.ReadAllText(arquivo)).Execute();
        }

        public void Dispose()
        {
        }
    }
}
