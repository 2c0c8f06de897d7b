/*
 * Runs single write statements against the local MariaDB. Executa opens its own connection for
 * each call, binds the given parameters to the SQL text, executes it, and then disposes both the
 * command and the connection. Version_Off and Insert_Guid add rows to the duck database and
 * UpdateBuild rewrites its versao rows, all through Executa.
 */
using MySql.Data.MySqlClient;

namespace Instalador.Setup
{
    public class Insert
    {
        internal static void Executa(string conexao, string sql, params MySqlParameter[] parametros)
        {
            using (MySqlConnection conn = new MySqlConnection(conexao))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parametros);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public void Version_Off(string version, string build)
        {
            Executa(select.duck, "INSERT INTO versao (version, build) VALUES (@version, @build)",
                new MySqlParameter("@version", version), new MySqlParameter("@build", build));
        }

        public void Insert_Guid(string guid)
        {
            Executa(select.duck, "INSERT INTO guid (guid) VALUES (@guid)", new MySqlParameter("@guid", guid));
        }
    }

    public class Update
    {
        public void UpdateBuild(string version, string build)
        {
            // Without a WHERE clause this overwrites every row of versao.
            Insert.Executa(select.duck, "UPDATE versao SET version = @version, build = @build",
                new MySqlParameter("@version", version), new MySqlParameter("@build", build));
        }
    }
}
