using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ionic.Zip;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using WindowsFirewallHelper;

namespace Instalador
{
    /// <summary>
    /// Lógica interna para Instalacao.xaml
    /// </summary>



    public partial class Instalacao : UserControl
    {

        //-------Instala as parada -------------//

        private System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Holds the client of the current transfer; DownloadFile assigns a new one on every call,
        /// so only the most recent download is reachable through this field.
        /// </summary>
        System.Net.WebClient webClient;

        /// <summary>
        /// Staging folder under the user's temp path. It ends with a backslash because every use
        /// appends a file or folder name by plain concatenation, e.g. diretorio_instaladores +
        /// "dlls.zip". Finish_Recursos deletes it recursively at the end.
        /// </summary>
        string diretorio_instaladores = Path.GetTempPath() + @"svcloud\install\";


        /// <summary>
        /// Install root. SvCloud and Duck Server are copied below it, and the desktop shortcut, the
        /// uninstall entry and the finish button all build their exe paths from it, so changing it
        /// moves all of them together.
        /// </summary>
        string diretorio_sistema = @"C:\Program Files\";


        /// <summary>
        /// Executable path, or "msiexec" for the database, that _bw_DoWork starts; each install_*
        /// method sets it right before RunWorkerAsync.
        /// </summary>
        string aplicativo;
        /// <summary>
        /// Status text from serviceMySql. "0" means the "MySQL" service could not be queried, so
        /// the database is downloaded and installed; any other text skips both steps.
        /// </summary>
        string install_mysql;
        string install_rc_x32;
        string install_rc_x64;
        /// <summary>
        /// First column of the first row of version; Baixando_Arquivos and Baixando_Arquivos86 use
        /// it as the build folder in download URLs.
        /// </summary>
        string last_version;
        /// <summary>
        /// Step code shared by _bw_DoWork, _bw_RunWorkerCompleted and foi: 1 .NET, 2 database, 3
        /// x86 runtime, 4 x64 runtime, 5 remote tool, 6 database import. One field serves all
        /// workers, so only one installer step may be in flight at a time.
        /// </summary>
        int comando = 0;
        /// <summary>
        /// Becomes 1 when the .NET release key reaches the 4.8 cut-off in inicio or when Finish_Net
        /// runs; 0 makes download_Net48 and install_Net48 act.
        /// </summary>
        int install_net = 0;
        /// <summary>
        /// Baixando_Arquivos and Baixando_Arquivos86 download only while this is "0"; any other
        /// value makes them jump straight to the x86 runtime download.
        /// </summary>
        string install_sistema = "0";
        /// <summary>
        /// install_duck and install_cep choose the branch taken in download_duck and download_cep:
        /// with 0 a missing file is downloaded, with any other value only an explicit retry
        /// downloads.
        /// </summary>
        int install_duck = 0;
        int install_cep = 0;
        int install_shopee = 0;
        /// <summary>
        /// Set to 1 in inicio when the remote tool executable exists under either Program Files
        /// folder; then download_Anydesk and install_Anydesk only pass control on.
        /// </summary>
        int install_anydesk = 0;
        /// <summary>
        /// Download stage read by Completed to pick the file to verify: 1 .NET, 2 database msi, 3
        /// server zip, 4 dlls, 5 schemas, 6 danfe, 7 application zip, 8 x86 runtime, 9 x64 runtime,
        /// 10 duck.sql, 11 CEP zip, 12 remote tool. Each download_* method sets it before calling
        /// DownloadFile.
        /// </summary>
        int whats_down = 0;
        /// <summary>
        /// Set to 1 by download_MariaDB each time it starts a database download.
        /// </summary>
        int ja_baixando = 0;
        /// <summary>
        /// install_runtimes_32 and install_runtimes_64 become 1 when the registry reports a runtime
        /// major version of 14 or higher. On 32-bit systems inicio forces the x64 flag to 1, so
        /// that runtime is neither downloaded nor installed.
        /// </summary>
        int install_runtimes_32 = 0;
        int install_runtimes_64 = 0;

        /// <summary>
        /// One worker per installer step. Keeping them separate lets each install_* method test
        /// IsBusy on its own worker before starting it.
        /// </summary>
        public readonly BackgroundWorker _bw_net = new BackgroundWorker();
        public readonly BackgroundWorker _bw_banco = new BackgroundWorker();
        public readonly BackgroundWorker _bw_runtimes_32 = new BackgroundWorker();
        public readonly BackgroundWorker _bw_runtimes_64 = new BackgroundWorker();
        public readonly BackgroundWorker _bw_anydesk = new BackgroundWorker();
        public readonly BackgroundWorker _bw_extract_file = new BackgroundWorker();


        /// <summary>
        /// Server row with the latest build. Column 0 feeds the download URLs, and the "version"
        /// and "build" columns are stored locally by Finish_Recursos. An empty table is treated as
        /// no connection to the server.
        /// </summary>
        DataTable version = new DataTable();
        /// <summary>
        /// Expected digests, one row per file, filtered by the "arquivo" column. The "hash" column
        /// is compared by exact string equality with the lowercase hex from BytesToString, so
        /// stored hashes must be lowercase hex to match.
        /// </summary>
        DataTable hashs = new DataTable();
        /// <summary>
        /// Row 0, column 0 holds the password that Finish_Recursos writes to the remote tool; an
        /// empty table or an empty value skips that step.
        /// </summary>
        DataTable anydesk_pass = new DataTable();


        /// <summary>
        /// Wires the five installer workers to the same three handlers. The handlers tell the steps
        /// apart by comando, not by sender, so comando must be set before a worker starts.
        /// </summary>
        public Instalacao()
        {
            InitializeComponent();
            _bw_net.DoWork += _bw_DoWork;
            _bw_banco.DoWork += _bw_DoWork;

            _bw_net.ProgressChanged += _bw_ProgressChanged;
            _bw_net.RunWorkerCompleted += _bw_RunWorkerCompleted;

            _bw_banco.ProgressChanged += _bw_ProgressChanged;
            _bw_banco.RunWorkerCompleted += _bw_RunWorkerCompleted;

            _bw_runtimes_32.DoWork += _bw_DoWork;
            _bw_runtimes_32.ProgressChanged += _bw_ProgressChanged;
            _bw_runtimes_32.RunWorkerCompleted += _bw_RunWorkerCompleted;

            _bw_runtimes_64.DoWork += _bw_DoWork;
            _bw_runtimes_64.ProgressChanged += _bw_ProgressChanged;
            _bw_runtimes_64.RunWorkerCompleted += _bw_RunWorkerCompleted;

            _bw_anydesk.DoWork += _bw_DoWork;
            _bw_anydesk.ProgressChanged += _bw_ProgressChanged;
            _bw_anydesk.RunWorkerCompleted += _bw_RunWorkerCompleted;

        }


        /// <summary>
        /// Runs inicio on a background thread so the server queries, registry reads and the first
        /// download request do not block the UI. IsBackground lets the process exit even while that
        /// thread is still running.
        /// </summary>
        private void down_install_Loaded(object sender, RoutedEventArgs e)
        {

            Thread thread = new Thread(inicio);
            thread.IsBackground = true;
            thread.Start();

        }

        /// <summary>
        /// A relative name, so the log file is created in the process's current working directory.
        /// </summary>
        string nomeArquivo = "log.txt";

        /// <summary>
        /// Last stream opened by Log; Finish_Recursos disposes it after the final log line.
        /// </summary>
        FileStream stream = null;


        /// <summary>
        /// Maps a .NET release key to a version label by testing thresholds from highest to lowest,
        /// so the first match wins. For example, 461808 gives "4.7.2", and 528039 also gives
        /// "4.7.2" because it is below 528040. Keys below 378389 fall through to the final message.
        /// </summary>
        private string CheckFor45PlusVersion(int releaseKey)
        {
            if (releaseKey >= 528040) return "4.8 or later";
            else if (releaseKey >= 461808) return "4.7.2";
            else if (releaseKey >= 461308) return "4.7.1";
            else if (releaseKey >= 460798) return "4.7";
            else if (releaseKey >= 394802) return "4.6.2";
            else if (releaseKey >= 394254) return "4.6.1";
            else if (releaseKey >= 393295) return "4.6";
            else if (releaseKey >= 379893) return "4.5.2";
            else if (releaseKey >= 378675) return "4.5.1";
            else if (releaseKey >= 378389) return "4.5";
            else // This code should never execute. A non-null release key should mean 
                 // that 4.5 or later is installed. 
                return "No 4.5 or later version detected";
        }

        /// <summary>
        /// Runs on the thread started in down_install_Loaded, so every control access goes through
        /// Dispatcher.Invoke. It loads the three server tables, picks the database installer for
        /// the architecture, fills the install_* flags from registry, service and file checks, and
        /// adds the firewall rule. It ends by calling download_Net48(0), which starts the download
        /// chain.
        /// </summary>
        void inicio()
        {
            Log("Iniciando instalação");
            // Hides the check marks and spinners of all five rows and the download indicators; the
            // Finish_* methods and install steps show them again later.
            ok_svcloud.Dispatcher.Invoke(() => ok_svcloud.Visibility = System.Windows.Visibility.Hidden);
            ok_net.Dispatcher.Invoke(() => ok_net.Visibility = System.Windows.Visibility.Hidden);
            ok_banco.Dispatcher.Invoke(() => ok_banco.Visibility = System.Windows.Visibility.Hidden);
            ok_conf_banco.Dispatcher.Invoke(() => ok_conf_banco.Visibility = System.Windows.Visibility.Hidden);
            ok_recursos.Dispatcher.Invoke(() => ok_recursos.Visibility = System.Windows.Visibility.Hidden);

            random_svcloud.Dispatcher.Invoke(() => random_svcloud.Visibility = System.Windows.Visibility.Hidden);
            random_net.Dispatcher.Invoke(() => random_net.Visibility = System.Windows.Visibility.Hidden);
            random_banco.Dispatcher.Invoke(() => random_banco.Visibility = System.Windows.Visibility.Hidden);
            random_conf_banco.Dispatcher.Invoke(() => random_conf_banco.Visibility = System.Windows.Visibility.Hidden);
            random_Recursos.Dispatcher.Invoke(() => random_Recursos.Visibility = System.Windows.Visibility.Hidden);

            labelDownloaded.Dispatcher.Invoke(() => labelDownloaded.Visibility = System.Windows.Visibility.Hidden);
            labelSpeed.Dispatcher.Invoke(() => labelSpeed.Visibility = System.Windows.Visibility.Hidden);
            labelPerc.Dispatcher.Invoke(() => labelPerc.Visibility = System.Windows.Visibility.Hidden);
            progressBar.Dispatcher.Invoke(() => progressBar.Visibility = System.Windows.Visibility.Hidden);

            // The server tables are read once here and then reused by Completed, the download_*
            // methods and Finish_Recursos. An exception from these calls is not caught in inicio
            // and would end the thread before any download starts.
            select ss = new select();
 
            version = ss.Version();
            hashs = ss.Consulta_Hash();
            anydesk_pass = ss.AnyDeskPass();

            // The staging folder must exist before DownloadFile writes into it.
            checa_dir_instaladores();
            
            // GetOSArchitecture returns 32 or 64; the result is compared as the text "32" below.
            os_platform = GetOSArchitecture().ToString();
            if (os_platform == "32")
            {
                version_banco = "mariadb-10.3.17-win32.msi";
                url_banco = "http://files.example/svzip/mariadb-10.3.17-win32.msi";
                // On 32-bit systems the x64 runtime flag is set to 1, so download_vc_2019_64x and
                // install_vc_2019_64x skip their download and install branches.
                install_runtimes_64 = 1;
            }
            else
            {
                version_banco = "mariadb-10.3.17-winx64.msi";
                url_banco = "http://files.example/svzip/mariadb-10.3.17-winx64.msi";
            }

            // RUNTIMES
            // Check Runtimes x86
            try
            {
                // Reads the x86 runtime key under WOW6432Node. A missing key leaves
                // install_runtimes_32 at 0, so the runtime is downloaded and installed later.
                using (RegistryKey ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\X86"))
                {
                    if (ndpKey != null)
                    {
                        object release = ndpKey.GetValue("Version");
                        if (release != null)
                        {

                            // Takes the two characters after the first one of the Version value.
                            // For a value shaped like "v14.29.30133.00" this gives "14", which
                            // passes the >= 14 test. A shorter or non-numeric value throws, and
                            // the empty catch leaves the flag at 0.
                            if (Convert.ToInt32(release.ToString().Substring(1,2)) >= 14)
                            {
                                install_runtimes_32 = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception t)
            {
                /// Não instalado
            }
            /// Libera porta 
            /// 
            try
            {
                // SingleOrDefault looks for the rule named "Duck". If more than one rule has that
                // name it throws, and the catch only logs the message, so no rule is added.
                IFirewallRule duckport = FirewallManager.Instance.Rules.SingleOrDefault(r => r.Name == "Duck");

                if (duckport == null)
                {
                    // When no "Duck" rule exists, opens inbound TCP port 8080 for the domain,
                    // private and public profiles. Adding it needs rights to change the firewall;
                    // a failure is logged and setup goes on.
                    IFirewallRule dp = FirewallManager.Instance.CreatePortRule(FirewallProfiles.Domain | FirewallProfiles.Private | FirewallProfiles.Public,
                    "Duck", FirewallAction.Allow, 8080, FirewallProtocol.TCP);
                    FirewallManager.Instance.Rules.Add(dp);
                }

            }
            catch (Exception tr)
            {
                Log(tr.Message);
            }



            // Check Runtimes x64
            try
            {
                // Same probe for the x64 runtime. On 32-bit systems the flag was already forced to
                // 1 above, and this check can only set it to 1 again.
                using (RegistryKey ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\Microsoft\\VisualStudio\\14.0\\VC\\Runtimes\\X64"))
                {
                    if (ndpKey != null)
                    {
                        object release = ndpKey.GetValue("Version");
                        if (release != null)
                        {

                            if (Convert.ToInt32(release.ToString().Substring(1, 2)) >= 14)
                            {
                                install_runtimes_64 = 1;
                            }
                        }
                    }
                }
            }
            catch (Exception t)
            {
                /// Não instalado
            }

            // Changes only the label; the flags themselves decide later whether the runtimes are
            // downloaded and installed.
            if (install_runtimes_32 == 0 || install_runtimes_64 == 0)
            {
                label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Em espera Recursos");
            }


            // "0" from serviceMySql makes download_MariaDB and install_Banco act; any status text
            // counts as an installed database.
            install_mysql = serviceMySql();
            // Checks both Program Files folders for the remote tool executable; finding it in
            // either one sets install_anydesk, so the tool is neither downloaded nor installed.
            if (System.IO.File.Exists(diretorio_sistema + "AnyDesk" + @"\" + "AnyDesk.exe"))
            {
                install_anydesk = 1;
            }
            else
            {
                if (System.IO.File.Exists(@"C:\Program Files (x86)\AnyDesk\AnyDesk.exe"))
                {
                    install_anydesk = 1;
                }
            }



            // Check instalações



            if (GetDotNetVersion.Get45PlusFromRegistry() >= 528040)
            {
                // 528040 is the same cut-off that CheckFor45PlusVersion labels "4.8 or later", so
                // .NET counts as present only from that release key up.
                install_net = 1;
            }

            if (install_net == 0)
            {
                label_net.Dispatcher.Invoke(() => label_net.Content = "Em espera .Net Framework");
            }

            if (install_mysql == "0")
            {
                label_banco.Dispatcher.Invoke(() => label_banco.Content = "Em espera Banco de Dados");
            }

            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Em espera SvCloud");
            // Starts the download chain. From here each stage is continued by Completed or by the
            // download_* methods themselves, and this thread ends.
            download_Net48(0);
        }

        // Sistema operacional
        string os_platform;
        /// <summary>
        /// version_banco is the msi file name and url_banco its download address; both are set in
        /// inicio by architecture and used for download, hash lookup and msiexec.
        /// </summary>
        string version_banco;
        string url_banco;
        /// <summary>
        /// Reads PROCESSOR_ARCHITECTURE and returns 32 when the value is missing, empty or starts
        /// with "x86" in any case; otherwise it returns 64. For example, "AMD64" gives 64 and "x86"
        /// gives 32. The variable describes the running process, so a 32-bit process on 64-bit
        /// Windows sees "x86" and gets 32.
        /// </summary>
        int GetOSArchitecture()
        {
            string psArch = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
            return ((string.IsNullOrEmpty(psArch) ||
            String.Compare(psArch, 0, "x86", 0, 3, true) == 0) ? 32 : 64);
        }


        // checa diretorio
        void checa_dir_instaladores()
        {
            // Creates the staging folder when absent; CreateDirectory also creates the missing
            // parent svcloud folder.
            if (!Directory.Exists(diretorio_instaladores))
            {
                Directory.CreateDirectory(diretorio_instaladores);
            }
        }

        /// <summary>
        /// Copies every file of sourceDirName into destDirName and, with copySubDirs, recurses into
        /// each subfolder, creating destination folders as needed. A missing source ends in
        /// DirectoryNotFoundException; install_Sistema catches that per copy step, so one missing
        /// folder does not stop the others.
        /// </summary>
        static void CriaDirSistema(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }


            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Passing true overwrites files left by an earlier run instead of throwing.
                file.CopyTo(temppath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // The recursion passes the same flag, so the whole tree is copied; for example
                    // Schemas\a\b.xml ends up as dest\a\b.xml.
                    CriaDirSistema(subdir.FullName, temppath, copySubDirs);
                }
            }

        }




        // Criar atalho
        void CreateShortcut()
        {
            // Builds the path of SvCloud.lnk on the current user's desktop and passes it to
            // Shortcut.Create along with the installed exe path, description text and key
            // combination. Any exception is logged, so setup continues without a shortcut.
            try
            {
                string dsktop = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "SvCloud.lnk");
                Shortcut.Create(dsktop, this.diretorio_sistema + @"SvCloud\SvCloud.exe", null, null, "Abrir SvCloud", "Ctrl+Shift+S", null);

              
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }


        }

        /// <summary>
        /// Extracts the zip into destino, overwriting existing files, and reports progress through
        /// zip_ExtractProgress. It first makes sure the SvCloud and Duck Server staging subfolders
        /// exist, because those are the targets of the first two Extract_* steps and destino must
        /// already exist. A missing zip or destination throws; every error is logged and rethrown,
        /// so the caller decides whether setup stops.
        /// </summary>
        public void ExtrairArquivoZip(string localizacaoArquivoZip, string destino)
        {
            try
            {
                // Verifica se diretorio SvCloud ou Duck existem, se não ele cria
                if (!System.IO.Directory.Exists(diretorio_instaladores + "SvCloud" + @"\"))
                {
                    System.IO.Directory.CreateDirectory(diretorio_instaladores + "SvCloud" + @"\");
                }
                if (!System.IO.Directory.Exists(diretorio_instaladores + "Duck Server" + @"\"))
                {
                    System.IO.Directory.CreateDirectory(diretorio_instaladores + "Duck Server" + @"\");
                }

                // Verifica se o arquivo existe
                if (System.IO.File.Exists(localizacaoArquivoZip))
                {
                    using (ZipFile zip = new ZipFile(localizacaoArquivoZip))
                    {
                        // Subscribed before ExtractAll so the progress bar follows the extraction.
                        zip.ExtractProgress += zip_ExtractProgress;

                        // The destination is required to exist; the two subfolders created above
                        // cover the SvCloud and Duck Server targets, and the staging root always
                        // exists at this point.
                        if (System.IO.Directory.Exists(destino))
                        {

                            zip.ExtractAll(destino, ExtractExistingFileAction.OverwriteSilently);

                        }
                        else
                        {
                            throw new System.IO.DirectoryNotFoundException("O arquivo destino não foi localizado");
                        }
                    }
                }
                else
                {
                    throw new System.IO.FileNotFoundException("O Arquivo Zip não foi localizado");
                }
            }
            catch (Exception e)
            {
                Log(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Computes the share of entries done with integer division; for example, 3 of 8 entries
        /// gives 300 / 8 = 37. When EntriesTotal is 0 the division throws and the empty catch keeps
        /// the value at 0.
        /// </summary>
        private void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {


            int Perc = 0;
            try
            {
                Perc = (100 * e.EntriesExtracted) / e.EntriesTotal;
            }
            catch (Exception)
            {

            }



            // The bar is touched only while the event reports a byte count to transfer; other
            // event kinds pass without UI work.
            if (e.TotalBytesToTransfer > 0)
            {
                try
                {
                    // Extraction runs on the install thread, so the bar is set through the
                    // Dispatcher with the same entries-based percentage; a zero total is again
                    // absorbed by the catch.
                    progressBar.Dispatcher.Invoke(() => progressBar.Value = (100 * e.EntriesExtracted) / e.EntriesTotal);
                }
                catch (Exception)
                {

                }

            }


        }

        /// <summary>
        /// Called by Finish_Banco; it only marks the configuration row as done through
        /// Finish_Conf_Banco.
        /// </summary>
        void configura_banco()
        {
            Finish_Conf_Banco();
        }

        // Finish install

        void Finish_Sistema()
        {
            // Marks the application row as done: hides the spinner, shows the check and sets the
            // text and colour. It then deletes the shortcut at the fixed public-desktop path when
            // present.
            random_svcloud.Dispatcher.Invoke(() => random_svcloud.Visibility = System.Windows.Visibility.Hidden);
            ok_svcloud.Dispatcher.Invoke(() => ok_svcloud.Visibility = System.Windows.Visibility.Visible);
            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Instalado SvCloud");
            label_sistema.Dispatcher.Invoke(() => label_sistema.Foreground = System.Windows.Media.Brushes.Aquamarine);

            random_svcloud.Dispatcher.Invoke(() => random_svcloud.Visibility = System.Windows.Visibility.Hidden);
            ok_svcloud.Dispatcher.Invoke(() => ok_svcloud.Visibility = System.Windows.Visibility.Visible);
            Log("Exclui atalho do HeidiSQL");
            // The same check-and-delete also runs in Finish_Conf_Banco and in foi; File.Exists
            // makes the later calls do nothing once the file is gone.
            if (System.IO.File.Exists(@"C:\Users\Public\Desktop\HeidiSQL.lnk"))
            {
                System.IO.File.Delete(@"C:\Users\Public\Desktop\HeidiSQL.lnk");
            }
        }
        /// <summary>
        /// Marks the .NET row as done and sets install_net to 1. download_Net48 calls it when .NET
        /// was already present, and foi calls it after the .NET installer exits.
        /// </summary>
        void Finish_Net()
        {
            random_net.Dispatcher.Invoke(() => random_net.Visibility = System.Windows.Visibility.Hidden);
            ok_net.Dispatcher.Invoke(() => ok_net.Visibility = System.Windows.Visibility.Visible);
            label_net.Dispatcher.Invoke(() => label_net.Content = "Instalado .Net Framework");
            label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.Aquamarine);
            install_net = 1;


        }
        /// <summary>
        /// Marks the database row as done and then the configuration row through configura_banco.
        /// It runs when the service already existed (from download_MariaDB) or after foi sees the
        /// service Running.
        /// </summary>
        void Finish_Banco()
        {
            random_banco.Dispatcher.Invoke(() => random_banco.Visibility = System.Windows.Visibility.Hidden);
            ok_banco.Dispatcher.Invoke(() => ok_banco.Visibility = System.Windows.Visibility.Visible);
            label_banco.Dispatcher.Invoke(() => label_banco.Content = "Instalado Banco de Dados");
            label_banco.Dispatcher.Invoke(() => label_banco.Foreground = System.Windows.Media.Brushes.Aquamarine);
            // There is no separate configuration work; this call only updates the next row of the
            // UI.
            this.configura_banco();
        }
        /// <summary>
        /// Marks the database configuration row as done and removes the public-desktop shortcut if
        /// it is still there.
        /// </summary>
        void Finish_Conf_Banco()
        {
            random_conf_banco.Dispatcher.Invoke(() => random_conf_banco.Visibility = System.Windows.Visibility.Hidden);
            ok_conf_banco.Dispatcher.Invoke(() => ok_conf_banco.Visibility = System.Windows.Visibility.Visible);
            label_conf_banco.Dispatcher.Invoke(() => label_conf_banco.Content = "Banco de Dados Configurado");
            label_conf_banco.Dispatcher.Invoke(() => label_conf_banco.Foreground = System.Windows.Media.Brushes.Aquamarine);

            // Remove atalho Heidi SQL
            if (System.IO.File.Exists(@"C:\Users\Public\Desktop\HeidiSQL.lnk"))
            {
                System.IO.File.Delete(@"C:\Users\Public\Desktop\HeidiSQL.lnk");
            }
        }

        /// <summary>
        /// Last step of the install chain, reached from install_Cep. It removes the staging folder,
        /// sets the remote tool password when the server supplied one, records version, build and a
        /// machine GUID locally, and enables the finish button. Each part has its own try, so a
        /// failure in one still lets the final UI update run.
        /// </summary>
        void Finish_Recursos()
        {
            // Exclui diretorio instalador
            try
            {
                // Recursive delete of the staging folder; it can fail while a file inside is still
                // open by another process.
                System.IO.Directory.Delete(diretorio_instaladores, true);
            }
            catch (Exception e)
            {
                // On failure, waits 100000 ms (100 seconds) and tries once more; a second failure
                // is ignored and the folder stays on disk.
                Thread.Sleep(100000);
                try
                {
                    if(Directory.Exists(diretorio_instaladores))
                        System.IO.Directory.Delete(diretorio_instaladores, true);
                }
                catch (Exception w)
                {
                    
                }
            }


            // Cria registro senha Anydesk
            try
            {

                // The password comes from row 0, column 0 of anydesk_pass; no rows or an empty
                // value skips starting the tool.
                string password = string.Empty;
                if (anydesk_pass.Rows.Count != 0) {
                    password = anydesk_pass.Rows[0][0].ToString();
                }
                if (password != string.Empty) {
                    // Starts the remote tool from the Program Files (x86) folder, the same folder
                    // that comando 5 installs into, with the set-password arguments shown. The
                    // password itself is fed through standard input rather than the command line.
                    System.Diagnostics.ProcessStartInfo ps = new System.Diagnostics.ProcessStartInfo(@"C:\Program Files (x86)\AnyDesk\AnyDesk.exe", "--set-password _full_access");
                    ps.UseShellExecute = false;
                    ps.RedirectStandardInput = true;
                    using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(ps))
                    {
                        proc.StandardInput.WriteLine(password);
                        // Closing standard input ends the input stream before waiting for the
                        // process to exit.
                        proc.StandardInput.Close();
                        proc.WaitForExit();
                    }

                }
            }
            catch (Exception e)
            {

            }

            // FIM DO ANYDESK
            try
            {
                select v1 = new select();

                Setup.Insert ip = new Setup.Insert();
                
                // VersionOff reads the locally stored version row. No row means a first install,
                // so a row is inserted; otherwise the build is updated.
                DataTable retVersion = v1.VersionOff();


                if (retVersion.Rows.Count == 0)
                {
                   
                    // Uses the "version" and "build" columns of the server row. If version has no
                    // rows this indexer throws, and the catch shows the message box.
                    ip.Version_Off(version.Rows[0]["version"].ToString(), version.Rows[0]["build"].ToString());
                }
                else
                {
                    Setup.Update up = new Setup.Update();
                    up.UpdateBuild(version.Rows[0]["version"].ToString(), version.Rows[0]["build"].ToString());
                }
             
                // A GUID is created only when none is stored, so running setup again keeps the
                // first one.
                DataTable retGuid = v1.Consulta_Guid();

                if (retGuid.Rows.Count == 0)
                {
                    string guid = System.Guid.NewGuid().ToString();

                    ip.Insert_Guid(guid);
                }

            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }

            label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalado Recursos");
            label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.Aquamarine);
            random_Recursos.Dispatcher.Invoke(() => random_Recursos.Visibility = System.Windows.Visibility.Hidden);
            ok_recursos.Dispatcher.Invoke(() => ok_recursos.Visibility = System.Windows.Visibility.Visible);


            // The finish button becomes usable only here; clicking it starts the installed exe and
            // closes the window.
            button_Conculido.Dispatcher.Invoke(() => button_Conculido.IsEnabled = true);
            button_Conculido.Dispatcher.Invoke(() => button_Conculido.Visibility = System.Windows.Visibility.Visible);
            button_Conculido.Dispatcher.Invoke(() => button_Conculido.Content = "Tudo certo! Vamos lá?");
            Log("Instalacao finalizada com sucesso");
            // Disposes the last stream opened by Log after the final log line is written.
            if (stream != null) stream.Dispose();
        }

        // Download e instalação
        int count_duck_server = 0;
        int count_dlls = 0;
        int count_schemas = 0;
        int count_danfe = 0;
        int count_sistema = 0;
        int count_vc86x = 0;
        int count_vc64x = 0;
        int count_duck_sql = 0;
        int count_cep_sql = 0;
        int count_anydesk = 0;
        int count_dotnet = 0;
        int count_maria = 0;
        /// <summary>
        /// Completion handler shared by every download stage. A cancelled or failed transfer shows
        /// a message and the chain stops; the error case also shows the back button. For stages 1
        /// to 11, the file's SHA-256 is compared with its hashs row: a mismatch calls the same
        /// download_* with retry 1, a match calls the next stage with 0, and a missing row stops
        /// with FATAL ERROR HASH. Stage 12 is not hash-checked and goes to install_Net48.
        /// </summary>
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            // Resets the stopwatch so the next DownloadFile measures speed from zero.
            sw.Reset();
            if (e.Cancelled)
            {
                System.Windows.Forms.MessageBox.Show("Download has been canceled.");
            }
            else if (e.Error != null)
            {
                System.Windows.Forms.MessageBox.Show(e.Error.Message);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }
            else
            {
                labelDownloaded.Dispatcher.Invoke(() => labelDownloaded.Visibility = System.Windows.Visibility.Hidden);
                labelSpeed.Dispatcher.Invoke(() => labelSpeed.Visibility = System.Windows.Visibility.Hidden);
                labelPerc.Dispatcher.Invoke(() => labelPerc.Visibility = System.Windows.Visibility.Hidden);
                progressBar.Dispatcher.Invoke(() => progressBar.Visibility = System.Windows.Visibility.Hidden);


                // 0 is the initial value of whats_down; a completion in that state goes straight
                // to installation.
                if (whats_down == 0)
                {
                    label_sistema.Dispatcher.Invoke(() => label_recursos.Content = "Download dos Recursos OK");
                    install_Net48();


                }
                else if (whats_down == 1)
                {
                    // Download Net Framework
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Validando .Net...");
                    
                    // Hashes the file as saved on disk; BytesToString turns the 32-byte digest
                    // into 64 lowercase hex characters.
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe"));
                    // DataTable.Select filter on the arquivo column; no match means the server
                    // list has no entry for this file.
                    var hasp = hashs.Select("arquivo = 'ndp48-x86-x64-allos-enu.exe'");

                    if (hasp.Count() != 0)
                    {
                        // Only the first matching row is used if the server returns duplicates.
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            // Mismatch path: download_Net48(1) downloads again until count_dotnet
                            // exceeds 3.
                            download_Net48(1);
                        }
                        else
                        {
                            label_net.Dispatcher.Invoke(() => label_net.Content = "Download do .Net OK");

                            // Download Banco de dados

                            download_MariaDB(0);
                        }
                    }
                    else
                    {
                        label_net.Dispatcher.Invoke(() => label_net.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 2)
                {
                    // Download Banco de dados
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + version_banco));
                    string banco_hash = string.Empty;
                    // The file name comes from version_banco, chosen in inicio by architecture, so
                    // the hash row must carry the same msi name.
                    var hasp = hashs.Select("arquivo = '" + version_banco + "'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        banco_hash = h1.Rows[0]["hash"].ToString();
                    }
                    else
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                        // Returns early so no comparison is made against the empty expected value.
                        return;
                    }


                    if (hash != banco_hash)
                    {
                        download_MariaDB(1);
                    }
                    else
                    {

                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "Download do Banco OK");
                        // Database file verified; the chain moves on to the server zip, stage 3.
                        download_Duck_Server(0);
                    }
                }
                else if (whats_down == 3)
                {
                    // Download Duck Server
                    
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "Duck_Server.zip"));
                    // The server zip is looked up by its fixed name; both the hash row and
                    // Baixando_Arquivos86 use "Duck_Server.zip".
                    var hasp = hashs.Select("arquivo = 'Duck_Server.zip'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_Duck_Server(1);
                        }
                        else
                        {

                            label_banco.Dispatcher.Invoke(() => label_banco.Content = "Download do Banco OK");
                            // Server zip verified; next is the DLL archive, stage 4.
                            download_dlls(0);
                        }
                    }
                    else
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 4)
                {
                    // Download DLLS
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "dlls.zip"));
                    var hasp = hashs.Select("arquivo = 'dlls.zip'");
                    
                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_dlls(1);
                        }
                        else
                        {

                            label_banco.Dispatcher.Invoke(() => label_banco.Content = "Download do Banco OK");
                            // DLL archive verified; next is the schemas archive, stage 5.
                            download_Schemas(0);
                        }
                    }
                    else
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 5)
                {
                    // Download Schemas
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "Schemas.zip"));
                    var hasp = hashs.Select("arquivo = 'Schemas.zip'");
                    
                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_Schemas(1);
                        }
                        else
                        {

                            label_banco.Dispatcher.Invoke(() => label_banco.Content = "Download do Banco OK");
                            // Schemas verified; next is the Danfe archive, stage 6.
                            download_DanfePrinter(0);
                        }
                    }
                    else
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 6)
                {
                    // Download DanfePrinter
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "DanfePrinter.zip"));
                    var hasp = hashs.Select("arquivo = 'DanfePrinter.zip'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_DanfePrinter(1);
                        }
                        else
                        {

                            label_banco.Dispatcher.Invoke(() => label_banco.Content = "Download do Banco OK");
                            // Danfe archive verified; next is the application zip, stage 7.
                            download_Sistema(0);
                        }
                    }
                    else
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 7)
                {
                    // Download SvCloud
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "SvCloud.zip"));
                    var hasp = hashs.Select("arquivo = 'SvCloud.zip'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_Sistema(1);
                        }
                        else
                        {

                            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Download do SvCloud OK");
                            // After the application zip the runtime downloads begin;
                            // download_vc_2019_86x moves straight on when that runtime is already
                            // present.
                            download_vc_2019_86x(0);
                        }
                    }
                    else
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }

                }
                else if (whats_down == 8)
                {
                    // Download VC_2019_86x
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "vc_redist.x86.exe"));
                    var hasp = hashs.Select("arquivo = 'vc_redist.x86.exe'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_vc_2019_86x(1);
                        }
                        else
                        {
                            // x86 runtime verified; next is the x64 runtime, stage 9.
                            label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Download dos Recursos 32x OK");
                            download_vc_2019_64x(0);
                        }
                    }
                    else
                    {
                        label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 9)
                {
                    //VC_2019_64x
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "vc_redist.x64.exe"));
                    var hasp = hashs.Select("arquivo = 'vc_redist.x64.exe'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_vc_2019_64x(1);
                        }
                        else
                        {
                            label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Download dos Recursos 64x OK");
                            // x64 runtime verified; next is the default database script, stage 10.
                            download_duck(0);
                        }
                    }
                    else
                    {
                        label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 10)
                {
                    // Download Base Padrão
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "duck.sql"));
                    var hasp = hashs.Select("arquivo = 'duck.sql'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_duck(1);
                        }
                        else
                        {
                            label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Download dos Recursos OK");
                            // Default database script verified; next is the CEP archive, stage 11.
                            download_cep(0);
                        }
                    }
                    else
                    {
                        label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 11)
                {
                    // Download Base de Ceps
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "cep_new.zip"));
                    var hasp = hashs.Select("arquivo = 'cep_new.zip'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                            if (hash != h1.Rows[0]["hash"].ToString())
                            {
                                download_cep(1);
                            }
                            else
                            {
                            label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Download do CEP OK");
                            // CEP archive verified; next is the remote tool, stage 12.
                            download_Anydesk(0);
                            }
                    }
                    else
                    {
                        label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }
                else if (whats_down == 12)
                {
                    // Stage 12 is the remote tool. Its file is not hash-checked before
                    // installation starts.
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Download do Remote OK");
                    // Starts the install chain; from here the steps are linked by worker
                    // completion, TextBox_Net and foi rather than by downloads.
                    install_Net48();
                }
            }


        }

        /// <summary>
        /// Downloads a file of the current build from
        /// builds/&lt;last_version&gt;/final/&lt;arquivo_download&gt; into the staging folder as
        /// arquivo_salvar; for example, version "2.1" and "dlls.zip" give
        /// builds/2.1/final/dlls.zip. With an empty version table the server counts as unreachable:
        /// if SvCloud.zip is already staged it moves on to the x86 runtime, otherwise it shows the
        /// connection error and the back button.
        /// </summary>
        void Baixando_Arquivos(string titulo, int xos, string arquivo_download, string arquivo_salvar)
        {
            if (install_sistema == "0")
            {
                if (version.Rows.Count != 0)
                {
                    last_version = version.Rows[0][0].ToString();

                    label_sistema.Dispatcher.Invoke(() => label_sistema.Content = titulo);
                    label_sistema.Dispatcher.Invoke(() => label_sistema.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    // Completed receives the result of this transfer; the caller has already set
                    // whats_down.
                    DownloadFile("http://files.example/svzip/builds/" + last_version + "/final/" + arquivo_download, diretorio_instaladores + arquivo_salvar);
                }
                // Se estiver sem internet
                else
                {
                    // The offline fallback only checks for a SvCloud.zip left by an earlier run;
                    // the other archives are not checked here.
                    if (!System.IO.File.Exists(diretorio_instaladores + "SvCloud.zip"))
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "SvCloud - Falha na conexão com o servidor");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.HorizontalAlignment = System.Windows.HorizontalAlignment.Right);
                    }
                    else
                    {
                        download_vc_2019_86x(0);
                    }
                }
            }
            else
            {
                // With install_sistema other than "0", no build file is downloaded and the chain
                // continues at the x86 runtime.
                download_vc_2019_86x(0);
            }
        }

        /// <summary>
        /// Same as Baixando_Arquivos but adds an "x86/" folder to the URL, e.g.
        /// builds/2.1/final/x86/SvCloud.zip. The server zip and the application zip are fetched
        /// this way.
        /// </summary>
        void Baixando_Arquivos86(string titulo, int xos, string arquivo_download, string arquivo_salvar)
        {
            if (install_sistema == "0")
            {
                if (version.Rows.Count != 0)
                {
                    last_version = version.Rows[0][0].ToString();
                    // The segment starts as "x86/", and the xos == 1 branch assigns the same
                    // value.
                    string ost = "x86/";

                    if (xos == 1)
                    {
                        ost = "x86/";
                    }


                    label_sistema.Dispatcher.Invoke(() => label_sistema.Content = titulo);
                    label_sistema.Dispatcher.Invoke(() => label_sistema.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    // The result is handled by Completed under the whats_down value the caller
                    // set.
                    DownloadFile("http://files.example/svzip/builds/" + last_version + "/final/" + ost + arquivo_download, diretorio_instaladores + arquivo_salvar);
                }
                // Se estiver sem internet
                else
                {
                    if (!System.IO.File.Exists(diretorio_instaladores + "SvCloud.zip"))
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "SvCloud - Falha na conexão com o servidor");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                    else
                    {
                        download_vc_2019_86x(0);
                    }
                }
            }
            else
            {
                    download_vc_2019_86x(0);
            }
        }

        /// <summary>
        /// retry 0 starts the first download, and retry 1 downloads again and increments
        /// count_duck_server. The count test comes before the retry branch, so retries run at
        /// counts 0 to 3. The fifth mismatch meets a count of 4 and shows the error instead.
        /// </summary>
        void download_Duck_Server(int retry)
        {
            if (retry == 0)
            {

                whats_down = 3;
                Baixando_Arquivos86("Baixando Server", 1, "Duck_Server.zip", "Duck_Server.zip");


            }
            else if (this.count_duck_server > 3)
            {
                // The error text goes to label_net, the label that every download_* method uses
                // for this failure.
                label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }
            else if (retry == 1)
            {


                whats_down = 3;
                Baixando_Arquivos86("Baixando Server", 1, "Duck_Server.zip", "Duck_Server.zip");
                // Incremented after the async download has only been started, not after it
                // finishes.
                this.count_duck_server++;

            }

        }

        /// <summary>
        /// Stage 4, same retry scheme as the server zip with count_dlls. This archive has no x86
        /// folder, so Baixando_Arquivos is used.
        /// </summary>
        void download_dlls(int retry)
        {
            if (retry == 0)
            {

                whats_down = 4;
                Baixando_Arquivos("Baixando DLL's", 0, "dlls.zip", "dlls.zip");


            }
            else if (this.count_dlls > 3)
            {
                label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }
            else if (retry == 1)
            {


                whats_down = 4;
                Baixando_Arquivos("Baixando DLL's", 0, "dlls.zip", "dlls.zip");
                this.count_dlls++;

            }

        }

        /// <summary>
        /// Stage 5 for Schemas.zip, same retry scheme counted in count_schemas.
        /// </summary>
        void download_Schemas(int retry)
        {
            if (retry == 0)
            {

                whats_down = 5;
                Baixando_Arquivos("Baixando Schemas", 0, "Schemas.zip", "Schemas.zip");


            }
            else if (this.count_schemas > 3)
            {
                label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }
            else if (retry == 1)
            {


                whats_down = 5;
                Baixando_Arquivos("Baixando Schemas", 0, "Schemas.zip", "Schemas.zip");
                this.count_schemas++;

            }

        }

        /// <summary>
        /// Stage 6 for DanfePrinter.zip, same retry scheme counted in count_danfe.
        /// </summary>
        void download_DanfePrinter(int retry)
        {
            if (retry == 0)
            {

                whats_down = 6;
                Baixando_Arquivos("Baixando DanfePrinter", 0, "DanfePrinter.zip", "DanfePrinter.zip");


            }
            else if (this.count_danfe > 3)
            {
                label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }
            else if (retry == 1)
            {


                whats_down = 6;
                Baixando_Arquivos("Baixando DanfePrinter", 0, "DanfePrinter.zip", "DanfePrinter.zip");
                this.count_danfe++;

            }
        }

        /// <summary>
        /// Stage 7 for the application zip, fetched from the x86 folder; retries are counted in
        /// count_sistema.
        /// </summary>
        void download_Sistema(int retry)
        {
            if (retry == 0)
            {
                whats_down = 7;
                Baixando_Arquivos86("Baixando SvCloud", 1, "SvCloud.zip", "SvCloud.zip");
            }
            else if (this.count_sistema > 3)
            {
                label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }
            else if (retry == 1)
            {


                whats_down = 7;
                Baixando_Arquivos86("Baixando SvCloud", 1, "SvCloud.zip", "SvCloud.zip");
                this.count_sistema++;

            }
        }

        /// <summary>
        /// First of a fixed chain in which each method calls the next: SvCloud.zip into
        /// staging\SvCloud, Duck_Server.zip into staging\Duck Server, then dlls.zip, Schemas.zip
        /// and DanfePrinter.zip into the staging root. The copy steps in install_Sistema expect
        /// these root archives to produce the dlls, Schemas and DanfePrinter folders. An exception
        /// in any extraction propagates out of the chain to install_Sistema.
        /// </summary>
        void Extract_SvCloud()
        {
            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Extraindo arquivos SvCloud");
            ExtrairArquivoZip(diretorio_instaladores + "SvCloud.zip", diretorio_instaladores + @"SvCloud\");
            this.Extract_DuckServer();


        }
        /// <summary>
        /// Records which extraction was last entered, from 1 for the server zip to 4 for the Danfe
        /// zip.
        /// </summary>
        int processExtract = 0;
        /// <summary>
        /// Second extraction: the server files go into their own staging subfolder, which
        /// ExtrairArquivoZip has just ensured exists.
        /// </summary>
        void Extract_DuckServer()
        {
            processExtract = 1;
            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Extraindo arquivos Server");
            ExtrairArquivoZip(diretorio_instaladores + "Duck_Server.zip", diretorio_instaladores + @"Duck Server\");
            this.Extract_Dlls();

        }
        /// <summary>
        /// Extracts into the staging root; the copy steps later read the resulting dlls folder.
        /// </summary>
        void Extract_Dlls()
        {
            processExtract = 2;
            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Extraindo arquivos DLLs");
            ExtrairArquivoZip(diretorio_instaladores + "dlls.zip", diretorio_instaladores);
            this.Extract_Schemas();
        }
        /// <summary>
        /// Extracts into the staging root; the copy steps later read the resulting Schemas folder.
        /// </summary>
        void Extract_Schemas()
        {
            processExtract = 3;
            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Extraindo arquivos Schemas");
            ExtrairArquivoZip(diretorio_instaladores + "Schemas.zip", diretorio_instaladores);
            this.Extract_DanfePrinter();
        }
        /// <summary>
        /// Last extraction; it returns to install_Sistema, which then copies the staged folders.
        /// </summary>
        void Extract_DanfePrinter()
        {
            processExtract = 4;
            label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Extraindo arquivos Danfe Printer");
            ExtrairArquivoZip(diretorio_instaladores + "DanfePrinter.zip", diretorio_instaladores);
        }

        /// <summary>
        /// Runs on the foi thread after the database step. If the uninstall key has no
        /// DisplayVersion, the files are extracted and copied to Program Files, and the shortcut,
        /// uninstall entry and startup value are created; otherwise those steps are skipped. Either
        /// way, Finish_Sistema marks the row and install_vc_2019_32x continues the chain. An
        /// extraction error lands in the outer catch, which shows the error and the back button,
        /// and the chain stops there.
        /// </summary>
        void install_Sistema()
        {

            try
            {

                random_svcloud.Dispatcher.Invoke(() => random_svcloud.Visibility = System.Windows.Visibility.Visible);

                string instalado = "0"; 
                try
                {
                    // Verifica se o SvCloud esta instalado
                    RegistryKey regCheck = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall" + @"\" + "SvCloud");
                    // A missing key makes OpenSubKey return null and this line throw; the catch
                    // turns that, or a missing value, into "0", meaning not installed.
                    // CreateRegistry writes "1.0.0" here, so a completed install is detected on
                    // the next run.
                    instalado = regCheck.GetValue("DisplayVersion").ToString();
                }
                catch (Exception e) { instalado = "0"; }
                if (instalado == "0")
                {
                    Log("Extraindo arquivos");
                    
                   // Must run before the copies, because they read the folders the extraction
                   // produces in the staging area.
                   Extract_SvCloud();

                   Log("Copiando arquivos");
                   // copia diretorios
                    try
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos Svcloud");
                        // Each copy has its own try, so a missing staging folder is logged and the
                        // remaining copies still run.
                        CriaDirSistema(diretorio_instaladores + "SvCloud", this.diretorio_sistema + @"SvCloud\", true);
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                    }
                    try
                    {

                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos Duck");
                        CriaDirSistema(diretorio_instaladores + "Duck Server", this.diretorio_sistema + @"Duck Server\", true);
                    }
                    catch (Exception e)
                    {
                            Log(e.ToString());
                    }
                    try
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos Dlls Duck");
                        // The same staged dlls folder is copied into both programs; the Schemas
                        // folder is handled the same way below.
                        CriaDirSistema(diretorio_instaladores + "dlls", this.diretorio_sistema + @"Duck Server\dlls\", true);
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                    }
                    try
                    {
                        // DLLS SVCLOUD
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos Dlls SvCloud");
                        CriaDirSistema(diretorio_instaladores + "dlls", this.diretorio_sistema + @"SvCloud\dlls\", true);
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                    }
                    try
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos Schemas Duck");
                        // SCHEMAS DUCK
                        CriaDirSistema(diretorio_instaladores + "Schemas", this.diretorio_sistema + @"Duck Server\Schemas\", true);
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                    }
                    try
                    {
                        // SCHEMAS SVCLOUD
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos SvCloud");
                        CriaDirSistema(diretorio_instaladores + "Schemas", this.diretorio_sistema + @"SvCloud\Schemas\", true);
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                    }
                    try
                    {
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Copiando arquivos Danfe");
                        // Danfe
                        CriaDirSistema(diretorio_instaladores + "DanfePrinter", this.diretorio_sistema + @"SvCloud\DanfePrinter\", true);
                    }
                    catch (Exception e)
                    {
                        Log(e.ToString());
                    }

                    try
                    {
                        

                        // Criar atalho
                        Log("Criando atalho");
                        label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Criando atalho");

                    }
                    catch (Exception e)
                    {
            
                        Log(e.ToString());
                    }

                    // Called outside the try above; CreateShortcut catches and logs its own
                    // errors.
                    CreateShortcut();

               
                    // Writes the uninstall entry that the check at the top of this method reads on
                    // later runs.
                    CreateRegistry();

                    // Adds the startup value only when it is absent.
                    SetStartup();

                    // Finish install
                    Finish_Sistema();
           
                }
                else
                {
                    // Finish install
                    Finish_Sistema();

                }

                // Reached on both the fresh-install and the already-installed paths, continuing
                // the chain with the x86 runtime.
                install_vc_2019_32x();
            }
            catch (Exception e)
            {
                Log(e.ToString());
                label_sistema.Dispatcher.Invoke(() => label_sistema.Content = "Erro ao baixar ou instalar o SvCloud");
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
            }

        }

        /// <summary>
        /// Last installer step before finishing, reached from install_Anydesk or from foi with
        /// comando 5. It extracts the CEP archive into the staging root, creates the duck and cep
        /// databases, imports both SQL files and calls Finish_Recursos directly. An error shows a
        /// message box, and the chain stops without reaching Finish_Recursos.
        /// </summary>
        void install_Cep()
        {
            try
            {

                try
                {
                    random_Recursos.Dispatcher.Invoke(() => random_Recursos.Visibility = System.Windows.Visibility.Visible);
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Extraindo Cep");
                    // The archive must contain cep_new.sql at its top level, because
                    // Execute_SQL_Duck_CEP imports it from the staging root.
                    this.ExtrairArquivoZip(diretorio_instaladores + "cep_new.zip", diretorio_instaladores + "\\");
                    // MainWindow.thread_cep is a static flag shared with the window;
                    // Execute_SQL_Duck_CEP sets it to 1 during the imports and back to 0
                    // afterwards.
                    MainWindow.thread_cep = 0;
                    select banco = new select();
                    // Both databases are created before the import because the connection strings
                    // in Execute_SQL_Duck_CEP name them.
                    banco.Create_Base("duck");
                    banco.Create_Base("cep");
                    this.Execute_SQL_Duck_CEP();
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Extraido com sucesso!");

                    // comando becomes 6, but no worker runs for this step; Finish_Recursos is
                    // called right away instead.
                    this.comando = 6;

                    this.Finish_Recursos();

                }
                catch (Exception e)
                {
                    System.Windows.Forms.MessageBox.Show(e.ToString());
                }

            }
            catch (Exception e)
            {
                Log(e.ToString());
            }
        }

        /// <summary>
        /// With the runtime missing: a missing file starts stage 8; more than 3 counted retries
        /// shows the error; retry 1 downloads again; a staged file with retry 0 skips to the x64
        /// step without hashing. With the runtime present: retry 0 moves on to x64, retry 1
        /// downloads again, and the error guard in that branch reads count_sistema.
        /// </summary>
        void download_vc_2019_86x(int retry)
        {
            if (install_runtimes_32 == 0)
            {
                // A staged installer from an earlier run counts as downloaded here; only a hash
                // mismatch reported by Completed leads to the retry branch.
                if (!System.IO.File.Exists(diretorio_instaladores + "vc_redist.x86.exe"))
                {


                    whats_down = 8;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando vc_redist.x86.exe");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/package/2019/vc_redist.x86.exe", diretorio_instaladores + "vc_redist.x86.exe");


                }
                else if (this.count_vc86x > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {


                    whats_down = 8;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando vc_redist.x86.exe");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/package/2019/vc_redist.x86.exe", diretorio_instaladores + "vc_redist.x86.exe");
                    this.count_vc86x++;


                }
                else
                {
                    // On this path the staged file is reused without a hash check.
                    download_vc_2019_64x(0);
                }
            }
            else
            {
                // This branch runs when the runtime is already present; retry 0 only passes on to
                // the x64 step.
                if (this.count_sistema > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {


                    whats_down = 8;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando vc_redist.x86.exe");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/package/2019/vc_redist.x86.exe", diretorio_instaladores + "vc_redist.x86.exe");


                }
                else
                {
                    download_vc_2019_64x(0);
                }
            }


        }

        /// <summary>
        /// Same scheme as the x86 step for stage 9, with count_vc64x as the guard. When
        /// install_runtimes_64 is set, which includes the forced value on 32-bit systems, retry 0
        /// goes straight to download_duck.
        /// </summary>
        void download_vc_2019_64x(int retry)
        {
            if (install_runtimes_64 == 0)
            {
                if (!System.IO.File.Exists(diretorio_instaladores + "vc_redist.x64.exe"))
                {

                    whats_down = 9;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando vc_redist.x64.exe");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/package/2019/vc_redist.x64.exe", diretorio_instaladores + "vc_redist.x64.exe");


                }
                else if (this.count_vc64x > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 9;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando vc_redist.x64.exe");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/package/2019/vc_redist.x64.exe", diretorio_instaladores + "vc_redist.x64.exe");
                    this.count_vc64x++;


                }
                else
                {
                    // A staged x64 installer with retry 0 is reused without hashing, and the chain
                    // moves on to the default database script.
                    download_duck(0);
                }
            }
            else
            {
                if (this.count_vc64x > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 9;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando vc_redist.x64.exe");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/package/2019/vc_redist.x64.exe", diretorio_instaladores + "vc_redist.x64.exe");
                    this.count_vc86x++;


                }
                else
                {
                    download_duck(0);
                }
            }


        }

        /// <summary>
        /// Stage 10 for duck.sql. With install_duck at 0, a missing file is downloaded and a
        /// present file with retry 0 skips to download_cep; retries are counted in count_duck_sql
        /// and stop after the count exceeds 3.
        /// </summary>
        void download_duck(int retry)
        {
            if (install_duck == 0)
            {
                if (!System.IO.File.Exists(diretorio_instaladores + "duck.sql"))
                {

                    whats_down = 10;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Base Padrão");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    // A fixed URL outside the builds folder, so this file does not depend on
                    // last_version.
                    DownloadFile("http://files.example/svzip/duck.sql", diretorio_instaladores + "duck.sql");


                }
                else if (this.count_duck_sql > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 10;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Base Padrão");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/duck.sql", diretorio_instaladores + "duck.sql");
                    this.count_duck_sql++;


                }
                else
                {
                    download_cep(0);
                }
            }
            else
            {
                if (this.count_duck_sql > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 10;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Base Padrão");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/duck.sql", diretorio_instaladores + "duck.sql");
                    this.count_duck_sql++;


                }
                else
                {
                    download_cep(0);
                }
            }


        }

        /// <summary>
        /// Stage 11 for cep_new.zip, same scheme with count_cep_sql; a present file with retry 0
        /// skips to download_Anydesk.
        /// </summary>
        void download_cep(int retry)
        {
            if (install_cep == 0)
            {
                if (!System.IO.File.Exists(diretorio_instaladores + "cep_new.zip"))
                {

                    whats_down = 11;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Base de Ceps");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/cep_new.zip", diretorio_instaladores + "cep_new.zip");


                }
                else if (this.count_cep_sql > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 11;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Base de Ceps");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/cep_new.zip", diretorio_instaladores + "cep_new.zip");
                    this.count_cep_sql++;


                }
                else
                {
                    download_Anydesk(0);
                }
            }
            else
            {
                if (this.count_cep_sql > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 11;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Base de Ceps");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/cep_new.zip", diretorio_instaladores + "cep_new.zip");
                    this.count_cep_sql++;


                }
                else
                {
                    download_Anydesk(0);
                }
            }


        }
        /// <summary>
        /// Stage 12 for the remote tool. A missing file is downloaded from its public download
        /// address; otherwise, or once the tool is installed, retry 0 goes to install_Net48 and the
        /// install phase begins.
        /// </summary>
        void download_Anydesk(int retry)
        {
            /// Anydesk
            if (install_anydesk == 0)
            {
                if (!System.IO.File.Exists(diretorio_instaladores + "AnyDesk.exe"))
                 {

                     whats_down = 12;
                     label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Remote");
                     label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                     // The only https download in the chain; DownloadFile adds TLS 1.2 for it.
                     DownloadFile("https://download.anydesk.com/AnyDesk.exe", diretorio_instaladores + "AnyDesk.exe");


                 }
                 else if (this.count_anydesk > 3)
                 {
                     label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                     label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                     button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                     button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                 }
                 else if (retry == 1)
                 {

                     whats_down = 12;
                     label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Remote");
                     label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                     DownloadFile("https://download.anydesk.com/AnyDesk.exe", diretorio_instaladores + "AnyDesk.exe");
                     this.count_anydesk++;


                 }
                 else
                 {
                     install_Net48();
                 }

            }
            else
            {
                if (this.count_anydesk > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 12;
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Baixando Remote");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("https://download.anydesk.com/AnyDesk.exe", diretorio_instaladores + "AnyDesk.exe");
                    this.count_anydesk++;


                }
                else
                {
                    install_Net48();
                }

            }
        }



        /// <summary>
        /// With the runtime missing and the worker idle, sets comando 3 and aplicativo and starts
        /// _bw_runtimes_32. If that worker is busy nothing happens, and the chain does not advance
        /// from this call. With the runtime present it goes straight to the x64 step.
        /// </summary>
        void install_vc_2019_32x()
        {
            if (install_runtimes_32 == 0)
            {
                if (!_bw_runtimes_32.IsBusy)
                {
                    random_Recursos.Dispatcher.Invoke(() => random_Recursos.Visibility = System.Windows.Visibility.Visible);
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalando Recursos");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    // comando and aplicativo must be set before RunWorkerAsync because _bw_DoWork
                    // reads them when it starts.
                    comando = 3;
                    aplicativo = diretorio_instaladores + "vc_redist.x86.exe";
                    _bw_runtimes_32.RunWorkerAsync();
                }
            }
            else
            {
                install_vc_2019_64x();
            }

        }
        /// <summary>
        /// comando 4 runs the x64 runtime installer on _bw_runtimes_64; when that runtime is
        /// present, or forced present on 32-bit, it moves on to install_Anydesk.
        /// </summary>
        void install_vc_2019_64x()
        {
            if (install_runtimes_64 == 0)
            {
                if (!_bw_runtimes_64.IsBusy)
                {
                    random_Recursos.Dispatcher.Invoke(() => random_Recursos.Visibility = System.Windows.Visibility.Visible);
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalando Recursos x64");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    comando = 4;
                    aplicativo = diretorio_instaladores + "vc_redist.x64.exe";
                    _bw_runtimes_64.RunWorkerAsync();
                }
            }
            else
            {
                install_Anydesk();
            }


        }

        /// <summary>
        /// comando 5 runs the remote tool installer on _bw_anydesk; when the tool is already
        /// present it moves on to install_Cep.
        /// </summary>
        void install_Anydesk()
        {
            if (install_anydesk == 0)
            {
                if (!_bw_anydesk.IsBusy)
                {
                    random_Recursos.Dispatcher.Invoke(() => random_Recursos.Visibility = System.Windows.Visibility.Visible);
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalando Remote");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    comando = 5;
                    aplicativo = diretorio_instaladores + "AnyDesk.exe";
                    _bw_anydesk.RunWorkerAsync();
                }
            }
            else
            {
                install_Cep();
            }


        }

        /// <summary>
        /// First download stage, called from inicio. With .NET missing: no staged installer starts
        /// stage 1; more than 3 counted retries shows the error; retry 1 downloads again; otherwise
        /// the staged file is hash-checked here as Completed does, then retried or followed by
        /// download_MariaDB. With .NET present, retry 0 marks the row done and moves to the
        /// database, while retry 1 still downloads.
        /// </summary>
        void download_Net48(int retry)
        {
            if (install_net == 0)
            {
                if (!System.IO.File.Exists(diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe"))
                {
                    whats_down = 1;
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Baixando .Net Framework");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/ndp48-x86-x64-allos-enu.exe", diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe");
                }
                else if (this.count_dotnet > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 1;
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Baixando .Net Framework");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile("http://files.example/svzip/ndp48-x86-x64-allos-enu.exe", diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe");
                    this.count_dotnet++;

                }
                else
                {

                    label_net.Dispatcher.Invoke(() => label_net.Content = "Validando .Net...");

                    // Lets an installer left in staging by an earlier run be reused when its hash
                    // matches, without downloading it again.
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe"));
                    var hasp = hashs.Select("arquivo = 'ndp48-x86-x64-allos-enu.exe'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        if (hash != h1.Rows[0]["hash"].ToString())
                        {
                            download_Net48(1);
                        }
                        else
                        {
                            label_net.Dispatcher.Invoke(() => label_net.Content = "Download do .Net OK");
                            // Download Banco de dados

                            download_MariaDB(0);
                        }
                    }
                    else
                    {
                        label_net.Dispatcher.Invoke(() => label_net.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                    }
                }

            }
            else if (retry == 1)
            {
                // With .NET already present a retry downloads again, and this branch does not
                // increment count_dotnet.
                whats_down = 1;
                label_net.Dispatcher.Invoke(() => label_net.Content = "Baixando .Net Framework");
                label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.AliceBlue);
                DownloadFile("http://files.example/svzip/ndp48-x86-x64-allos-enu.exe", diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe");

            }
            else
            {
                // .NET is already installed: the row is marked done and the chain continues with
                // the database download.
                Finish_Net();
                download_MariaDB(0);
            }
        }

        /// <summary>
        /// Starts the install chain. With .NET missing it runs _bw_net with comando 1 and the
        /// staged installer as aplicativo; otherwise it goes straight to install_Banco. Completion
        /// flows through _bw_RunWorkerCompleted, TextBox_Net and foi.
        /// </summary>
        void install_Net48()
        {
            if (install_net == 0)
            {
                if (!_bw_net.IsBusy)
                {
                    random_net.Dispatcher.Invoke(() => random_net.Visibility = System.Windows.Visibility.Visible);
                    comando = 1;
                    aplicativo = diretorio_instaladores + "ndp48-x86-x64-allos-enu.exe";
                    _bw_net.RunWorkerAsync();
                }
            }
            else
            {
                install_Banco();
            }
        }
        /// <summary>
        /// Stage 2 for the database msi, following the same scheme as download_Net48 with
        /// count_maria, using url_banco and version_banco from inicio. A staged msi with retry 0 is
        /// hash-checked here. When the service already exists, retry 0 calls Finish_Banco and moves
        /// on to the server zip.
        /// </summary>
        void download_MariaDB(int retry)
        {
            if (install_mysql == "0")
            {
                if (!System.IO.File.Exists(diretorio_instaladores + version_banco))
                {
                    whats_down = 2;
                    ja_baixando = 1;
                    label_banco.Dispatcher.Invoke(() => label_banco.Content = "Baixando Banco de Dados");
                    label_banco.Dispatcher.Invoke(() => label_banco.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile(url_banco, diretorio_instaladores + version_banco);
                }
                else if (this.count_maria > 3)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro no Download, tente novamente!");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkRed);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (retry == 1)
                {

                    whats_down = 2;
                    ja_baixando = 1;
                    label_banco.Dispatcher.Invoke(() => label_banco.Content = "Baixando Banco de Dados");
                    label_banco.Dispatcher.Invoke(() => label_banco.Foreground = System.Windows.Media.Brushes.AliceBlue);
                    DownloadFile(url_banco, diretorio_instaladores + version_banco);
                    this.count_maria++;


                }
                else
                {
                    // Download Banco de dados
                    string hash = BytesToString(GetHashSha256(diretorio_instaladores + version_banco));
                    string banco_hash = string.Empty;
                    var hasp = hashs.Select("arquivo = '" + version_banco + "'");

                    if (hasp.Count() != 0)
                    {
                        DataTable h1 = hasp.CopyToDataTable();
                        banco_hash = h1.Rows[0]["hash"].ToString();
                    }
                    else
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "FATAL ERROR HASH");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                        return;
                    }


                    if (hash != banco_hash)
                    {
                        download_MariaDB(1);
                    }
                    else
                    {

                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "Download do Banco OK");
                        download_Duck_Server(0);
                    }
                }	
            }
            else if (retry == 1)
            {
                whats_down = 2;
                ja_baixando = 1;
                label_banco.Dispatcher.Invoke(() => label_banco.Content = "Baixando Banco de Dados");
                label_banco.Dispatcher.Invoke(() => label_banco.Foreground = System.Windows.Media.Brushes.AliceBlue);
                DownloadFile(url_banco, diretorio_instaladores + version_banco);

            }
            else
            {
                this.Finish_Banco();
                download_Duck_Server(0);
            }
        }

        /// <summary>
        /// comando 2 runs msiexec, and _bw_DoWork puts the staged msi path into its arguments. When
        /// the service already exists the chain skips to install_Sistema.
        /// </summary>
        void install_Banco()
        {
            if (install_mysql == "0")
            {
                if (!_bw_banco.IsBusy)
                {
                    random_banco.Dispatcher.Invoke(() => random_banco.Visibility = System.Windows.Visibility.Visible);
                    comando = 2;
                    // The msi is not executed directly; msiexec receives its path through the
                    // arguments built for comando 2.
                    aplicativo = "msiexec";
                    label_banco.Dispatcher.Invoke(() => label_banco.Content = "Instalando Banco de Dados");
                    label_banco.Dispatcher.Invoke(() => label_banco.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    _bw_banco.RunWorkerAsync();
                }
            }
            else
            {
                install_Sistema();
            }
        }

        // Download
        public void DownloadFile(string urlAddress, string location)
        {
            // Creates a fresh client per download and keeps it in webClient. Handlers are attached
            // before starting so Completed and ProgressChanged receive this transfer.
            // DownloadFileAsync returns at once, so this method ends while the transfer runs and
            // the chain resumes in Completed.
            using (webClient = new System.Net.WebClient())
            {
                labelDownloaded.Dispatcher.Invoke(() => labelDownloaded.Visibility = System.Windows.Visibility.Visible);
                labelSpeed.Dispatcher.Invoke(() => labelSpeed.Visibility = System.Windows.Visibility.Visible);
                labelPerc.Dispatcher.Invoke(() => labelPerc.Visibility = System.Windows.Visibility.Visible);
                progressBar.Dispatcher.Invoke(() => progressBar.Visibility = System.Windows.Visibility.Visible);
                webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Completed);
                webClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(ProgressChanged);

                Uri URL = (urlAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || urlAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) ? new Uri(urlAddress) : new Uri("http://" + urlAddress);
                if (URL.Scheme == Uri.UriSchemeHttps)
                {
                    // ORs TLS 1.2 into the process-wide allowed protocols, keeping those already
                    // enabled; the setting applies to every later connection in the process.
                    System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                }
                // Starts timing for the speed label; Completed resets the stopwatch.
                sw.Start();

                try
                {
                    // Only errors thrown while starting are caught here; transfer errors arrive in
                    // Completed through e.Error.
                    webClient.DownloadFileAsync(URL, location);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Speed is bytes received / 1024 / elapsed seconds; for example, 2,097,152 bytes after 4 s
        /// gives 512.00 kb/s. Sizes divide by 1024 twice, so the same count shows as 2.00 MB's.
        /// Each control is set through the Dispatcher.
        /// </summary>
        private void ProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            labelSpeed.Dispatcher.Invoke(() => labelSpeed.Content = string.Format("{0} kb/s", (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString("0.00")));
            progressBar.Dispatcher.Invoke(() => progressBar.Value = e.ProgressPercentage);
            labelPerc.Dispatcher.Invoke(() => labelPerc.Content = e.ProgressPercentage.ToString() + "%");
            labelDownloaded.Dispatcher.Invoke(() => labelDownloaded.Content = string.Format("{0} MB's / {1} MB's", (e.BytesReceived / 1024d / 1024d).ToString("0.00"), (e.TotalBytesToReceive / 1024d / 1024d).ToString("0.00")));
        }

        /// <summary>
        /// Shared body of all five workers. It builds one process from aplicativo and arguments
        /// picked by comando: 1 installs .NET quietly; 2 runs msiexec on the database msi with
        /// service name MySQL, a password from select.senha_banco and port 3307; 3 and 4 run the
        /// runtime installers quietly; 5 installs the remote tool into Program Files (x86). The
        /// process is started hidden and the worker thread blocks until it exits. An exception from
        /// Start reaches the completion handler as e.Error.
        /// </summary>
        private void _bw_DoWork(object sender, DoWorkEventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = aplicativo;
            if (comando == 1)
            {
                p.StartInfo.Arguments = string.Format(" /q /norestart /i \"{0}\" ALLUSERS=1", aplicativo);
                
            }
            else if (comando == 2)
            {
                // SERVICENAME=MySQL is the name that serviceMySql and foi query afterwards, so the
                // two must stay in step.
                p.StartInfo.Arguments = string.Format(" /i \"{0}\" SERVICENAME=MySQL PASSWORD={1} PORT=3307 /qn", this.diretorio_instaladores + this.version_banco, select.senha_banco);
            }
            else if (comando == 3)
            {
                p.StartInfo.Arguments = " /install /quiet /norestart ";
            }
            else if (comando == 4)
            {
                p.StartInfo.Arguments = " /install /quiet /norestart ";
            }
            else if (comando == 5)
            {
                // The install folder here is the same path Finish_Recursos starts to set the
                // password.
                p.StartInfo.Arguments = " " +
                    "--install \"" + @"C:\Program Files (x86)\AnyDesk" + "\"" +
                    " --start-with-win " +
                    "--create-shortcuts " +
                    "--create-desktop-icon " +
                    "--silent ";
            }


        

            p.StartInfo.Verb = "runas";
            p.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            // Blocking here keeps the worker busy until the installer exits, so RunWorkerCompleted
            // means the started process has ended.
            p.WaitForExit();
            p.Dispose();
        }

        // Pega serviço MySQL
        string serviceMySql()
        {
            // Maps the status of the service named "MySQL" to text. Reading Status for a service
            // that does not exist throws, and the catch returns "0", the not-installed marker
            // checked by install_mysql users. foi polls this for "Starting" and "Running".
            ServiceController sv1 = new ServiceController("MySQL");
            try
            {
                switch (sv1.Status)
                {
                    case ServiceControllerStatus.Running:
                        return "Running";
                    case ServiceControllerStatus.Stopped:
                        return "Stopped";
                    case ServiceControllerStatus.Paused:
                        return "Paused";
                    case ServiceControllerStatus.StopPending:
                        return "Stopping";
                    case ServiceControllerStatus.StartPending:
                        return "Starting";
                    default:
                        return "Status Changing";
                }
            }
            catch (Exception e)
            {
                return "0";
            }

        }


        // Outros

        private void _bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Sets the bar directly, without going through the Dispatcher.
            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// One SHA256 instance is reused for every file hash.
        /// </summary>
        private System.Security.Cryptography.SHA256 Sha256 = System.Security.Cryptography.SHA256.Create();
        /// <summary>
        /// Reads the whole file through the shared SHA256 and returns the 32-byte digest; a missing
        /// file makes OpenRead throw.
        /// </summary>
        private byte[] GetHashSha256(string arquivo)
        {
            using (FileStream stream = File.OpenRead(arquivo))
            {
                return Sha256.ComputeHash(stream);
            }
        }
        /// <summary>
        /// Appends two lowercase hex digits per byte, in order; for example, bytes 0x0A and 0xFF
        /// give "0aff". A 32-byte digest gives 64 characters, and an empty array gives "".
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            var result = "";
            foreach (var b in bytes)
            {
                result += b.ToString("x2");
            }
            return result;
        }
        /// <summary>
        /// Shared completion handler. Based on comando it sets the row's label and, on success,
        /// writes the step number into TextBox_Net. That write raises TextBox_Net_TextChanged,
        /// which starts foi for the next step. Cancelled or failed runs do not write it, so the
        /// chain stops there. Controls are reached through the Dispatcher.
        /// </summary>
        private void _bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (comando == 1)
            {
                if (e.Cancelled)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Instalação Cancelada .Net FrameWork");
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else if (e.Error != null)
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Erro ao baixar ou instalar o .Net FrameWork");
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                    button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                }
                else
                {
                    label_net.Dispatcher.Invoke(() => label_net.Content = "Instalando .Net Framework");
                    label_net.Dispatcher.Invoke(() => label_net.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    // This text change hands control to foi. Each step writes a different value,
                    // so the TextChanged event fires every time.
                    TextBox_Net.Dispatcher.Invoke(() => TextBox_Net.Text = "1");
                }
            }
            else if (comando == 2)
            {

                if (e.Cancelled)
                {
                    label_banco.Dispatcher.Invoke(() => label_banco.Content = "Instalação Cancelada Banco de Dados");

                }
                else if (e.Error != null)
                {
                    label_banco.Dispatcher.Invoke(() => label_banco.Content = "Erro ao baixar ou instalar o Banco de Dados");
                }
                else
                {
                    label_banco.Dispatcher.Invoke(() => label_banco.Content = "Instalando Banco de Dados");
                    label_banco.Dispatcher.Invoke(() => label_banco.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    // "2" makes foi wait for the database service before continuing with the
                    // application files.
                    TextBox_Net.Dispatcher.Invoke(() => TextBox_Net.Text = "2");
                }
            }
            else if (comando == 3)
            {

                if (e.Cancelled)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalação Recursos");

                }
                else if (e.Error != null)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Erro ao baixar ou instalar os Recursos");
                }
                else
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalando Recursos");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    TextBox_Net.Dispatcher.Invoke(() => TextBox_Net.Text = "3");
                }
            }
            else if (comando == 4)
            {

                if (e.Cancelled)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalação Recursos x64");

                }
                else if (e.Error != null)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Erro ao baixar ou instalar os Recursos x64");
                }
                else
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalando Recursos x64");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    TextBox_Net.Dispatcher.Invoke(() => TextBox_Net.Text = "4");
                }
            }
            else if (comando == 5)
            {

                if (e.Cancelled)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalação Remote");

                }
                else if (e.Error != null)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Erro ao baixar ou instalar o Remote");
                }
                else
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Instalando Remote");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    TextBox_Net.Dispatcher.Invoke(() => TextBox_Net.Text = "5");
                }
            }
            else if (comando == 6)
            {

                if (e.Cancelled)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Inserindo base de dados");

                }
                else if (e.Error != null)
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Erro ao baixar ou inserir as base de dados");
                }
                else
                {
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Content = "Inserindo base de dados");
                    label_recursos.Dispatcher.Invoke(() => label_recursos.Foreground = System.Windows.Media.Brushes.DarkGreen);
                    // "6" is written here, but TextBox_Net_TextChanged starts foi only for 1 to 5.
                    TextBox_Net.Dispatcher.Invoke(() => TextBox_Net.Text = "6");
                }
            }
        }

        /// <summary>
        /// Runs on a new thread for each step and continues the install chain according to comando.
        /// It waits for leftover installer processes, marks the row and calls the next install
        /// method. For the database it polls the MySQL service every 20 s while it is Starting, and
        /// stops with an error unless the service ends up Running. Exceptions show a message box.
        /// </summary>
        public void foi()
        {

            try
            {

                if (comando == 1)
                {
                    // Waits for every running process with the installer's name, in case one
                    // outlived the process the worker started.
                    System.Diagnostics.Process[] p1 = System.Diagnostics.Process.GetProcessesByName("ndp48-x86-x64-allos-enu");
                    foreach (System.Diagnostics.Process p in p1) p.WaitForExit();
                    Finish_Net();
                    install_Banco();
                }
                else if (comando == 2)
                {

                    // Polls every 20000 ms (20 s). For example, a service that needs 50 s to start
                    // is checked at 0, 20, 40 and 60 s, and the loop ends at 60 s.
                    while (serviceMySql() == "Starting")
                    {
                        Thread.Sleep(20000);
                    }
                    // Stopped, Paused or "0" all stop the chain here and show the back button.
                    if (serviceMySql() != "Running")
                    {
                        label_banco.Dispatcher.Invoke(() => label_banco.Content = "Erro ao baixar ou instalar o Banco de Dados");
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.IsEnabled = true);
                        button_Voltar.Dispatcher.Invoke(() => button_Voltar.Visibility = System.Windows.Visibility.Visible);
                        return;
                    }

                    // Removes the public-desktop shortcut at the fixed path before marking the
                    // database rows done.
                    if (System.IO.File.Exists(@"C:\Users\Public\Desktop\HeidiSQL.lnk"))
                    {
                        System.IO.File.Delete(@"C:\Users\Public\Desktop\HeidiSQL.lnk");
                    }
                    Finish_Banco();
                    install_Sistema();
                }
                else if (comando == 3)
                {
                    System.Diagnostics.Process[] p1 = System.Diagnostics.Process.GetProcessesByName("vc_redist.x86");
                    foreach (System.Diagnostics.Process p in p1) p.WaitForExit();
                    install_vc_2019_64x();
                }
                else if (comando == 4)
                {
                    System.Diagnostics.Process[] p1 = System.Diagnostics.Process.GetProcessesByName("vc_redist.x64");
                    foreach (System.Diagnostics.Process p in p1) p.WaitForExit();
                    install_Anydesk();
                }
                else if (comando == 5)
                {
                    // The remote tool step has no extra process wait; the chain goes straight to
                    // the database import.
                    install_Cep();
                }
                else if (comando == 6)
                {
                    Finish_Recursos();
                }

            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }

        }
        /// <summary>
        /// Starts foi on a background thread for the values 1 to 5; "6" and any other text start
        /// nothing. The new thread keeps foi's waits and installs off the UI thread.
        /// </summary>
        private void TextBox_Net_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TextBox_Net.Text == "1" || TextBox_Net.Text == "2" || TextBox_Net.Text == "3" || TextBox_Net.Text == "4" || TextBox_Net.Text == "5")
            {

                Thread thread = new Thread(foi);
                thread.IsBackground = true;
                thread.Start();

            }
        }

        /// <summary>
        /// Writes the uninstall entry under HKLM with a display name, publisher, DisplayVersion
        /// "1.0.0", and icon and uninstall paths under diretorio_sistema, then returns true. Any
        /// error, such as missing write access, returns false.
        /// </summary>
        bool CreateRegistry()
        {

            // Cria registro

            try
            {
                // CreateSubKey opens the key when it exists, so a rerun overwrites the same
                // values.
                RegistryKey key =
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall" + @"\" + "SvCloud");
                key.SetValue("DisplayName", "SvCloud");
                key.SetValue("Publisher", "Zenvevia Tecnologia");
                key.SetValue("DisplayVersion", "1.0.0");
                key.SetValue("DisplayIcon", diretorio_sistema + @"SvCloud\SvCloud.exe");
                key.SetValue("UninstallString", diretorio_sistema + @"SvCloud\Uninstall.exe");
                key.Close();
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
            // Fim cria registro
        }


        /// <summary>
        /// Starts the installed SvCloud.exe and closes the window that hosts this control.
        /// </summary>
        private void button_Conculido_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(diretorio_sistema + @"SvCloud\SvCloud.exe");

            Window window = Window.GetWindow(this);// your will get reference of selected form 
            window.Close();
        }

        /// <summary>
        /// Opens log.txt in append mode on every call and writes one line in the form "dd/MM/yyyy
        /// HH:mm:ss - message". Disposing the writer also closes the stream. Any error is
        /// swallowed, so logging cannot stop setup.
        /// </summary>
        void Log(string msg)
        {
            try
            {
                // The field keeps the latest stream, which is already closed once the writer below
                // is disposed.
                stream = new System.IO.FileStream(nomeArquivo, System.IO.FileMode.Append);

                using (StreamWriter log = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    log.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " - " + msg);
                }


            }
            catch (Exception e)
            {


            }

        }

        /// <summary>
        /// Imports duck.sql into database duck and cep_new.sql into database cep with MySqlBackup,
        /// over connections built from select.local. Each import has its own try, so a failing duck
        /// import still lets the CEP import run; errors show a message box. thread_cep is 1 during
        /// the imports and 0 after.
        /// </summary>
        void Execute_SQL_Duck_CEP()
        {
            MainWindow.thread_cep = 1;
            try
            {

                // The staging path already ends with a separator, so the path contains a doubled
                // backslash before the file name, which Windows path handling accepts.
                var pathname = diretorio_instaladores + @"\duck.sql";

                //nome do banco
                string banco = "duck";
                //conexão
                string strCon = select.local + ";database=" + banco + "; ";
                // convertzerodatetime=true makes zero dates read back as DateTime.MinValue instead
                // of throwing; charset utf8 sets the connection character set.
                strCon += "charset=utf8;convertzerodatetime=true;";
                using (MySqlConnection conn = new MySqlConnection(strCon))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        using (MySqlBackup mb = new MySqlBackup(cmd))
                        {
                            cmd.Connection = conn;
                            conn.Open();
                            // Runs the statements of the script through the opened connection into
                            // the database named in the connection string.
                            mb.ImportFromFile(pathname);
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            // CEP

            try
            {
                // cep_new.sql is expected in the staging root, placed there by the extraction in
                // install_Cep.
                var pathname = diretorio_instaladores + @"\cep_new.sql";
                //nome do banco
                string banco = "cep";
                //conexão
                string strCon = select.local + ";database=" + banco + "; ";
                strCon += "charset=utf8;convertzerodatetime=true;";
                using (MySqlConnection conn = new MySqlConnection(strCon))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        using (MySqlBackup mb = new MySqlBackup(cmd))
                        {
                            cmd.Connection = conn;
                            conn.Open();
                            mb.ImportFromFile(pathname);
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
            

                // Cleared after both imports, whether or not they succeeded.
                MainWindow.thread_cep = 0;
            

        }


        //RUN do registro
        public static void SetStartup()
        {
            // Adds a DuckServer value pointing at the server exe to the machine-wide Run key, so
            // the server starts at logon. An existing value is left unchanged. A missing key or
            // missing rights throws, and the error is ignored.
            try
            {
                    string sKeyName = "DuckServer";
                    string sRunLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                    RegistryKey regKey = Registry.LocalMachine.OpenSubKey(sRunLocation, true);

                    // Only an absent value is written, so a path set by an earlier install or by
                    // hand is kept.
                    if (regKey.GetValue(sKeyName) == null)
                    {
                        regKey.SetValue(sKeyName, "\"C:\\Program Files\\Duck Server\\Duck_Server.exe\"");
                        regKey.Close();
                    }

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Closes the hosting window. The button is shown on errors so the user can leave the
        /// setup.
        /// </summary>
        private void button_Voltar_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);// your will get reference of selected form 
            window.Close();
        }
    }
}
