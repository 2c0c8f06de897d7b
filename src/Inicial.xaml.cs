using System.Windows.Controls;

namespace Instalador {
    /// <summary>
    /// Interaction logic for Inicial.xaml
    /// </summary>
    public partial class Inicial : UserControl {
        public Inicial() {
            // Loads the layout from Inicial.xaml; without it the control stays empty.
            InitializeComponent();
        }
    }
}
