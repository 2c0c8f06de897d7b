/*
 * Displays the installer's license screen: the constructor fills the licenca text box from a
 * license file embedded in the assembly and sets the version label.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Instalador
{
    /// <summary>
    /// Interaction logic for Licenca.xaml
    /// </summary>
    public partial class Licenca : System.Windows.Controls.UserControl
    {
        public Licenca()
        {
            InitializeComponent();

            Assembly instalador = Assembly.GetExecutingAssembly();
            // A missing resource name makes GetManifestResourceStream return null, so the
            // StreamReader constructor throws.
            using (StreamReader texto = new StreamReader(instalador.GetManifestResourceStream("Instalador.Licenca.txt")))
            {
                licenca.Text = texto.ReadToEnd();
            }
            label_versao.Content = "Versão " + instalador.GetName().Version.ToString(3);
        }
    }
}
