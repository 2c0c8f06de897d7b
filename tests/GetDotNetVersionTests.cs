/*
 * Checks Get45PlusFromRegistry against the machine hive: 0 while the key is absent, then the exact
 * Release value once it is written.
 */
using Instalador;
using Microsoft.Win32;
using Xunit;

namespace Instalador.Tests
{
    // Registro do Mono: o root pode gravar no HKLM
    public class GetDotNetVersionTests
    {
        [Fact]
        public void Le_o_Release_do_Net_Framework_no_registro()
        {
            const string raiz = @"SOFTWARE\Microsoft\NET Framework Setup";
            // If the key already exists the test fails here, before the try, so nothing it did not
            // create is deleted.
            Assert.Null(Registry.LocalMachine.OpenSubKey(raiz));
            try
            {
                Assert.Equal(0, GetDotNetVersion.Get45PlusFromRegistry());

                using (RegistryKey full = Registry.LocalMachine.CreateSubKey(raiz + @"\NDP\v4\Full"))
                {
                    full.SetValue("Release", 528040);
                }
                Assert.Equal(528040, GetDotNetVersion.Get45PlusFromRegistry());
            }
            finally
            {
                // Passing false stops cleanup from throwing when an assertion failed before the
                // key was created.
                Registry.LocalMachine.DeleteSubKeyTree(raiz, false);
            }
        }
    }
}
