/*
 * Runs the local duck database end to end against a server on localhost port 3307 with duck.sql in
 * the working directory. It creates the base, imports the dump, and then checks versao and guid
 * before and after each write.
 */
using System;
using System.Data;
using Instalador;
using MySql.Data.MySqlClient;
using Xunit;

namespace Instalador.Tests
{
    // MariaDB local como install_Cep e Finish_Recursos o usam
    public class BancoLocalTests
    {
        [Fact]
        public void Cria_base_importa_duck_e_grava_versao_e_guid()
        {
            select banco = new select();
            banco.Create_Base("duck");
            // A repeated call must not throw, because Create_Base uses IF NOT EXISTS.
            banco.Create_Base("duck");

            // This connection string spells out the credentials instead of using select.duck, so
            // INSTALADOR_SENHA_BANCO has no effect here.
            string strCon = "server=localhost;user=root;pwd=DB_ROOT_PASSWORD;port=3307;database=duck; charset=utf8;convertzerodatetime=true;";
            using (MySqlConnection conn = new MySqlConnection(strCon))
            using (MySqlCommand cmd = new MySqlCommand())
            using (MySqlBackup mb = new MySqlBackup(cmd))
            {
                // ImportFromFile runs the script on cmd.Connection, so the connection must be
                // assigned and opened before the import.
                cmd.Connection = conn;
                conn.Open();
                mb.ImportFromFile("duck.sql");
            }

            // The dump must leave versao empty, or Rows[0] below would read an older row.
            Assert.Equal(0, banco.VersionOff().Rows.Count);
            new Setup.Insert().Version_Off("1.0.1", "101");
            DataTable versao = banco.VersionOff();
            Assert.Equal("1.0.1", versao.Rows[0]["version"]);
            Assert.Equal("101", versao.Rows[0]["build"]);

            new Setup.Update().UpdateBuild("1.0.2", "102");
            versao = banco.VersionOff();
            // A count of 1 shows that UpdateBuild changed the existing row rather than adding one.
            Assert.Equal(1, versao.Rows.Count);
            Assert.Equal("1.0.2", versao.Rows[0]["version"]);
            Assert.Equal("102", versao.Rows[0]["build"]);

            Assert.Equal(0, banco.Consulta_Guid().Rows.Count);
            string guid = Guid.NewGuid().ToString();
            new Setup.Insert().Insert_Guid(guid);
            Assert.Equal(guid, banco.Consulta_Guid().Rows[0]["guid"].ToString());
        }
    }
}
