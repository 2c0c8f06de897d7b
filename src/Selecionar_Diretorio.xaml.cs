/*
 * Directory-selection user control whose constructor only builds its XAML-defined interface.
 */
using System.Windows;
using System.Windows.Controls;
using MySql.Data.MySqlClient;
using System.Windows.Controls.Primitives;
using Ionic.Zip;
using System.Security.Principal;
using System.IO.Compression;
using System.ServiceProcess;
using WindowsFirewallHelper;

namespace Instalador
{
    /// <summary>
    /// Interaction logic for Selecionar_Diretorio.xaml
    /// </summary>
    public partial class Selecionar_Diretorio : System.Windows.Controls.UserControl
    {
        public Selecionar_Diretorio()
        {            
            // This must run first so the named XAML elements exist before any code uses them.
            InitializeComponent();
        }
    }
}
