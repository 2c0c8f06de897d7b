using System;
using Microsoft.Win32;

namespace Instalador
{
    public class GetDotNetVersion
    {
        // Valor Release do .Net Framework 4.5 ou posterior; 0 quando não está instalado
        public static int Get45PlusFromRegistry()
        {
            using (RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                object release = ndpKey?.GetValue("Release");
                return release == null ? 0 : Convert.ToInt32(release);
            }
        }
    }
}
