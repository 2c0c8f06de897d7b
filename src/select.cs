using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace Instalador
{
    public class select
    {
        // Servidor do fornecedor: versão, hashes dos arquivos e senha do acesso remoto
        string servidor = Environment.GetEnvironmentVariable("INSTALADOR_SERVIDOR")
            ?? "server=files.example;user=root;pwd=DB_ROOT_PASSWORD;port=3307;database=servidor";

        // Senha de root do MariaDB local: a que o instalador dá ao MariaDB e com que se conecta a ele
        internal static readonly string senha_banco = Environment.GetEnvironmentVariable("INSTALADOR_SENHA_BANCO")
            ?? "DB_ROOT_PASSWORD";

        // MariaDB local instalado pelo instalador
        internal static readonly string local = "server=localhost;user=root;pwd=" + senha_banco + ";port=3307";
        internal static readonly string duck = local + ";database=duck";

        DataTable Consulta(string conexao, string sql)
        {
            DataTable tabela = new DataTable();
            using (MySqlDataAdapter da = new MySqlDataAdapter(sql, conexao))
            {
                da.Fill(tabela);
            }
            return tabela;
        }

        // Sem conexão com o servidor a tabela volta vazia
        DataTable ConsultaServidor(string sql)
        {
            try
            {
                return Consulta(servidor, sql);
            }
            catch (MySqlException)
            {
                return new DataTable();
            }
        }

        public DataTable Version()
        {
            return ConsultaServidor("SELECT version, build FROM versao ORDER BY id DESC LIMIT 1");
        }

        public DataTable Consulta_Hash()
        {
            return ConsultaServidor("SELECT arquivo, hash FROM hash");
        }

        public DataTable AnyDeskPass()
        {
            return ConsultaServidor("SELECT senha FROM anydesk LIMIT 1");
        }

        public DataTable VersionOff()
        {
            return Consulta(duck, "SELECT version, build FROM versao");
        }

        public DataTable Consulta_Guid()
        {
            return Consulta(duck, "SELECT guid FROM guid");
        }

        public void Create_Base(string nome)
        {
            Setup.Insert.Executa(local, "CREATE DATABASE IF NOT EXISTS `" + nome + "`");
        }
    }
}
