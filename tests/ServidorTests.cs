/*
 * Queries the vendor server through select, with the connection string taken from
 * INSTALADOR_SERVIDOR. One test reads the newest version, the stored hash of duck.sql and the
 * password row. The other points at an unreachable port to show that a failed connection yields an
 * empty table.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Instalador;
using Xunit;

namespace Instalador.Tests
{
    // Servidor do fornecedor: o stand-in de stubs/servidor.sql, carregado por stubs/inicia_banco.sh
    public class ServidorTests
    {
        [Fact]
        public void Le_versao_hashes_e_senha_do_servidor()
        {
            Environment.SetEnvironmentVariable("INSTALADOR_SERVIDOR", "server=127.0.0.1;user=root;pwd=DB_ROOT_PASSWORD;port=3307;database=servidor");
            // The variable is read by a field initializer, so it must be set before select is
            // constructed.
            select ss = new select();

            var version = ss.Version();
            Assert.Equal("1.0.1", version.Rows[0][0].ToString());
            Assert.Equal("101", version.Rows[0]["build"].ToString());

            string hash;
            using (SHA256 sha = SHA256.Create())
            {
                // Lower-case hex, two characters per byte, because the comparison with the stored
                // text is exact.
                hash = string.Concat(sha.ComputeHash(File.ReadAllBytes("duck.sql")).Select(b => b.ToString("x2")));
            }
            // Single throws if duck.sql has no row or several rows.
            var hasp = ss.Consulta_Hash().Select("arquivo = 'duck.sql'");
            Assert.Equal(hash, hasp.Single()["hash"].ToString());

            Assert.Equal("acesso-remoto-1", ss.AnyDeskPass().Rows[0][0].ToString());
        }

        [Fact]
        public void Sem_conexao_a_versao_volta_vazia()
        {
            Environment.SetEnvironmentVariable("INSTALADOR_SERVIDOR", "server=127.0.0.1;user=root;pwd=DB_ROOT_PASSWORD;port=1;database=servidor");

            // ConsultaServidor catches the MySqlException and returns an empty table, so
            // Rows.Count is 0.
            Assert.Equal(0, new select().Version().Rows.Count);
        }
    }
}
