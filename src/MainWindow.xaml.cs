using System.Windows;

namespace Instalador
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // 1 enquanto Instalacao importa as bases duck e cep
        public static int thread_cep = 0;

        int pagina_atual = 0;

        public MainWindow()
        {
            InitializeComponent();
            pagina.Content = new Inicial();
        }

        private void button_Avancar_Click(object sender, RoutedEventArgs e)
        {
            pagina_atual++;
            if (pagina_atual == 1)
            {
                pagina.Content = new Licenca();
            }
            else if (pagina_atual == 2)
            {
                pagina.Content = new Selecionar_Diretorio();
            }
            else
            {
                // Os botões da própria Instalacao fecham a janela
                button_Avancar.Visibility = Visibility.Collapsed;
                pagina.Content = new Instalacao();
            }
        }
    }
}
