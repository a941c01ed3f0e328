/*
 * Installs or uninstalls the QTAddressBar assembly and its shell interop assembly, either through
 * a three-panel wizard or silently from the command line. Main picks the mode from the first
 * argument. Both modes run CheckEnvironments and then Installing_Start or UnInstalling_Start.
 * Those write the two embedded DLLs to a temp folder through ExtractFiles, add them to or remove
 * them from the GAC, run RegAsm, start ngen, report through Transite and delete the temp folder.
 * Transite maps each status code to the finished panel's text and returns at once in silent mode,
 * where no controls exist. CheckOtherProducts must run before uninstalling, because its flag
 * decides whether the interop assembly stays in the GAC.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.EnterpriseServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Media;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading;
using System.Text;
using Microsoft.Win32;
using System.Reflection;
using System.Resources;
using System.Globalization;
namespace RegisterQTAddressBar {
    /// <summary>
    /// Matches the native EnumWindows callback signature; returning true asks Windows to keep
    /// enumerating.
    /// </summary>
    delegate bool EnumWndProc(IntPtr hWnd, IntPtr lParam);

    public partial class Form1 : Form {
        const string FILENAME_PRODUCTDLL = "QTAddressBar.dll";
        const string FILENAME_SHDOCVW = "Interop.SHDocVw.dll";
        const string ASSEMBLYNAME_PRODUCTMAIN = "QTAddressBar";
        const string ASSEMBLYNAME_SHDOCVW = "Interop.SHDocVw";
        /// <summary>
        /// Expected uppercase hex digests, compared case-sensitively against ComputeMD5Core output,
        /// used only when fCompressed is true.
        /// </summary>
        const string MD5_QTAddressBar = "C5B1E2123D7E03B87F6EA43BC805042C";
        const string MD5_SHDocVw = "F02BA7863554E2CCF7E9FC57189DF757";
        const string VERSION_QTADDRESSBAR = "0.9.6";
        /// <summary>
        /// Full display names handed to ngen, which identifies GAC assemblies by name rather than
        /// by file path.
        /// </summary>
        const string ASBLNAME_QTADDRESSBAR = "QTAddressBar, Version=1.0.0.0, Culture=neutral, PublicKeyToken=78a0cde69b47ca25";
        const string ASBLNAME_SHDocVw = "Interop.SHDocVw, Version=1.1.0.0, Culture=neutral, PublicKeyToken=78a0cde69b47ca25";
        const string WC_EXPLORERWINDOW = "ExploreWClass";
        const string WC_CABINETWINDOW = "CabinetWClass";
        const int WM_CLOSE = 0x0010;

        /// <summary>
        /// Chooses between writing the resource bytes directly and gunzipping them with an MD5
        /// check in ExtractFiles; it starts false and nothing shown changes it.
        /// </summary>
        bool fCompressed = false;
        bool fDebugging = false;
        bool fSilentInstall = false;
        int iPanelState;
        /// <summary>
        /// Resolved against the directory of the running CLR, so RegAsm and ngen match the runtime
        /// version this installer runs under.
        /// </summary>
        string PATH_REGASM = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "RegAsm.exe");
        string PATH_NGEN = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), "ngen.exe");
        string path_mainmodule, path_SHDocVw;
        /// <summary>
        /// Stays empty if Path.GetTempPath throws; buttonNext_Click checks for that and reports
        /// code -4 instead of extracting.
        /// </summary>
        string PATH_TMP = string.Empty;
        bool fUserIsAdmin = false;
        bool fNgenComplete = false;
        /// <summary>
        /// Static so the static MakeErrorLog can include the role text that CheckEnvironments
        /// computed.
        /// </summary>
        static string strUserRole;
        string[] arguments;
        string strCurrentCulture = string.Empty;
        bool IsJa, IsEn;
        bool IsVista;

        /// <summary>
        /// Filled by EnumWndProc during CloseAllExplorerWindows and cleared at the start of each
        /// call.
        /// </summary>
        List<IntPtr> lstExplorerWindows = new List<IntPtr>();

        [DllImport("user32.dll", EntryPoint = "EnumWindows")]
        private static extern bool EnumWindows(EnumWndProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetClassName", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        string PATH_CURRENTDIR_DEBUG;
        /// <summary>
        /// True when another product that shares the interop assembly is registered, so
        /// uninstalling leaves that assembly and its native image in place.
        /// </summary>
        bool fOtherProductNeededGacs_SHDocVw = false;

        MD5CryptoServiceProvider md5Provider;
        ResourceManager rm;

        public Form1(string[] args, bool fSilent) {
            // Any exception here leaves PATH_TMP empty, and the two paths below then become bare
            // file names.
            try { PATH_TMP = Path.GetTempPath() + "TEMP_QTAddressBar\\"; }
            catch { }
            IsJa = CultureInfo.CurrentCulture.Parent.Name == "ja";
            // Japanese cultures (parent culture "ja") get the Japanese resource set; every other
            // culture gets the English one.
            rm = new ResourceManager(IsJa ? "RegisterQTAddressBar.ResJa" : "RegisterQTAddressBar.ResEn", Assembly.GetExecutingAssembly());

            arguments = args;
            path_mainmodule = PATH_TMP + FILENAME_PRODUCTDLL;
            path_SHDocVw = PATH_TMP + FILENAME_SHDOCVW;

            // Silent runs skip building controls, so every later UI access must be guarded by
            // fSilentInstall, as Transite does.
            if(!fSilent) InitializeComponent();
            // Major version 6 or higher is treated as Vista or later, which switches
            // CloseAllExplorerWindows to a synchronous send.
            IsVista = Environment.OSVersion.Version.Major > 5;
        }

        private void Form1_Load(object sender, EventArgs e) {
            if(IsJa) {
                labelTitle.Text = rm.GetString("title_Start1");
                labelStartDesc.Text = rm.GetString("title_Start2");
                labelSelectAction.Text = rm.GetString("msg_Prepared");

                labelTitleChoose.Text = rm.GetString("title_Choose");
                checkBoxUninstall.Text = rm.GetString("title_Uninstall");
            }
            else {
                labelSelectAction.Text = rm.GetString("msg_Prepared");
            }
            labelVer.Text = "QTAddressBar ver " + VERSION_QTADDRESSBAR;
            this.Text = ASSEMBLYNAME_PRODUCTMAIN;

            // Runs before any action, so the shared-assembly flag is known before Next or a
            // command-line argument can start an uninstall.
            CheckOtherProducts();
        }

        private void Form1_Shown(object sender, EventArgs e) {
            string strPrinc;
            // An environment failure moves straight to the finished panel and ignores any
            // command-line action.
            int precheck = CheckEnvironments(out strPrinc);
            if(precheck != 0) {
                Transite(precheck, strPrinc, false);
                return;
            }

            // The first argument is matched case-insensitively; /i and /u run immediately after
            // the form appears, skipping the wizard pages.
            if(arguments.Length == 0) return;
            if(arguments[0] != null) {
                if(arguments[0].ToLower() == "/i") {
                    Installing_Start();
                    return;
                }
                else if(arguments[0].ToLower() == "/u") {
                    UnInstalling_Start();
                    return;
                }
                else if(arguments[0].ToLower() == "/debug-i") {
                    // Debug modes take both DLLs from the current directory instead of extracting
                    // resources; ExtractFiles then only checks that they exist.
                    fDebugging = true;
                    PATH_CURRENTDIR_DEBUG = Environment.CurrentDirectory + "\\";
                    path_mainmodule = PATH_CURRENTDIR_DEBUG + FILENAME_PRODUCTDLL;
                    path_SHDocVw = PATH_CURRENTDIR_DEBUG + FILENAME_SHDOCVW;
                    Installing_Start();
                    return;
                }
                else if(arguments[0].ToLower() == "/debug-u") {
                    fDebugging = true;
                    PATH_CURRENTDIR_DEBUG = Environment.CurrentDirectory + "\\";
                    path_mainmodule = PATH_CURRENTDIR_DEBUG + FILENAME_PRODUCTDLL;
                    path_SHDocVw = PATH_CURRENTDIR_DEBUG + FILENAME_SHDOCVW;
                    UnInstalling_Start();
                    return;
                }
            }
        }

        private void buttonNext_Click(object sender, EventArgs e) {
            // iPanelState 0 is the welcome page, 1 the action page; Transite sets 0xff, so any
            // later click matches neither branch.
            if(iPanelState == 0) {
                iPanelState++;
                panelAction.BringToFront();
            }
            else if(iPanelState == 1) {
                // Disabling both controls before starting prevents a second click or a changed
                // choice during the blocking install work.
                buttonNext.Enabled = checkBoxUninstall.Enabled = false;
                iPanelState++;
                bool fInstall = !checkBoxUninstall.Checked;

                if(PATH_TMP.Length == 0) {
                    Transite(-4, null, fInstall);
                    return;
                }

                if(fInstall) Installing_Start();
                else UnInstalling_Start();
            }
        }

        private void buttonExit_Click(object sender, EventArgs e) {
            this.Close();
        }

        private void Transite(int index, string strMsg, bool fInstall) {
            // In silent mode no controls were created, so every outcome is dropped here without
            // touching labels.
            if(fSilentInstall) return;

            // Codes: 0 success, -1 not admin or power user, -2 RegAsm missing, -3 OS too old, -4
            // no temp path, -5 extraction failed, -6 install failed, -7 uninstall failed.
            switch(index) {
                case 0: {
                        if(fInstall) labelInstruct.Text = rm.GetString("msg_SuccessInstall");
                        else labelInstruct.Text = string.Empty;
                        panelFinished.BringToFront();
                        break;
                    }
                case -1: {
                        // The account summary from CheckEnvironments is appended so the user sees
                        // which role failed the check.
                        labelInstruct.Text = rm.GetString("error_Authorization") + "\r\n\r\n\r\n" + strMsg;
                        break;
                    }
                case -2: {
                        labelInstruct.Text = rm.GetString("error_RegAsm");
                        break;
                    }
                case -3: {
                        labelInstruct.Text = rm.GetString("error_Version");
                        break;
                    }
                case -4: {
                        labelInstruct.Text = rm.GetString("error_FailedTMP");
                        break;
                    }
                case -5: {
                        labelInstruct.Text = rm.GetString("error_FailedExtract");
                        break;
                    }
                case -6: {
                        labelInstruct.Text = rm.GetString("error_InstallFailed");
                        break;
                    }
                case -7: {
                        labelInstruct.Text = rm.GetString("error_UninstallFailed");
                        break;
                    }
            }

            //エラーが発生した場合
            if(index > -5 && index < 0) {
                labelEndStatus.Text = rm.GetString("failed_Application");
            }
            else {
                if(index == 0) labelEndStatus.Text = (fInstall) ? rm.GetString("success_Install") : rm.GetString("success_Uninstall");
                else labelEndStatus.Text = (fInstall) ? rm.GetString("failed_Install") : rm.GetString("failed_Uninstall");
            }

            buttonNext.Enabled = false;
            // 0xff matches no branch in buttonNext_Click, so the wizard cannot advance past the
            // finished panel.
            iPanelState = 0xff;
            panelFinished.BringToFront();
        }

        public void SilentInstall(bool fInstall) {
            fSilentInstall = true;
            // The silent path never runs Form1_Load, so the shared-assembly flag has to be
            // computed here.
            CheckOtherProducts();

            string strPrinc;
            int precheck = CheckEnvironments(out strPrinc);
            // Only the privilege and RegAsm failures stop a silent run; code -3 from the OS
            // version check does not stop it.
            if(precheck == -1) return;
            if(precheck == -2) return;

            if(fInstall) Installing_Start();
            else UnInstalling_Start();
        }

        //アプリケーションのインストールを行う。
        private void Installing_Start() {
            // Extraction failure skips GAC and RegAsm work entirely and reports code -5.
            if(ExtractFiles()) {
                System.EnterpriseServices.Internal.Publish GACInstaller = new System.EnterpriseServices.Internal.Publish();
                try {
                    // Both assemblies must be in the GAC before RegAsm runs, and the Publish calls
                    // throw into the catch below on failure.
                    GACInstaller.GacInstall(path_mainmodule);
                    GACInstaller.GacInstall(path_SHDocVw);

                    ProcessStartInfo si = new ProcessStartInfo(PATH_REGASM);
                    si.RedirectStandardError = true;
                    si.UseShellExecute = false;
                    si.CreateNoWindow = true;
                    si.Arguments = "\"" + path_mainmodule + "\"";
                    Process regasm = Process.Start(si);
                    // Reading stderr to the end before WaitForExit keeps a full redirect pipe from
                    // blocking RegAsm; any stderr text at all counts as failure.
                    string stderr = regasm.StandardError.ReadToEnd();
                    regasm.WaitForExit();
                    if(stderr.Length != 0) {
                        Transite(-6, null, true);
                    }
                    else {
                        //デバッグ
                        if(fDebugging) {
                            // Debug install plays a sound, opens a fixed shortcut and starts
                            // timer1, which closes the form after its one-second interval.
                            SystemSounds.Asterisk.Play();
                            Process.Start(@"E:\Documents\Visual Studio 2005\Projects\QTTabBar_CustomTabControl\QTToolBar\bin\Release\Test_Space\コピー ～ Copy of Manuscript.lnk");
                            timer1.Start();
                        }

                        // Native images are only generated after a clean RegAsm run, and the call
                        // returns without waiting for ngen.
                        RefreshNativeImages(true);
                        Transite(0, null, true);
                    }
                }
                catch {
                    Transite(-6, null, true);
                }
            }
            else {
                Transite(-5, null, true);
            }

            // Runs after every outcome, success or failure, so the extracted copies never outlive
            // the run.
            DeleteTemporary();
        }

        //アプリケーションのアンインストール
        private void UnInstalling_Start() {
            // Uninstall also extracts the files, because both GacRemove and RegAsm /u are given
            // file paths.
            if(ExtractFiles()) {

                // Open Explorer windows are closed before the assemblies leave the GAC.
                CloseAllExplorerWindows();
                System.EnterpriseServices.Internal.Publish GACInstaller = new System.EnterpriseServices.Internal.Publish();
                try {
                    GACInstaller.GacRemove(path_mainmodule);
                    // The interop assembly stays registered when CheckOtherProducts found a
                    // product that also needs it.
                    if(!fOtherProductNeededGacs_SHDocVw) GACInstaller.GacRemove(path_SHDocVw);

                    ProcessStartInfo si = new ProcessStartInfo(PATH_REGASM);
                    si.RedirectStandardError = true;
                    si.UseShellExecute = false;
                    si.CreateNoWindow = true;
                    si.Arguments = "/u \"" + path_mainmodule + "\"";
                    Process regasm = Process.Start(si);
                    string stderr = regasm.StandardError.ReadToEnd();
                    regasm.WaitForExit();
                    if(stderr.Length != 0) {
                        // Unlike install, the RegAsm error text is shown to the user in wizard
                        // mode.
                        if(!fSilentInstall) MessageBox.Show(stderr);
                        Transite(-7, null, false);
                    }
                    else {
                        RefreshNativeImages(false);
                        Transite(0, null, false);
                    }
                }
                catch {
                    Transite(-7, null, false);
                }
            }
            else {
                Transite(-5, null, false);
            }

            DeleteTemporary();
        }

        private void RefreshNativeImages(bool fInstall) {
            // Skipped without error when ngen is missing or the user is not an administrator; a
            // power user can install but gets no native images.
            if(!File.Exists(PATH_NGEN) || !fUserIsAdmin) return;
            try {
                string opArg = (fInstall) ? string.Empty : "uninstall ";

                ProcessStartInfo si = new ProcessStartInfo(PATH_NGEN);
                si.UseShellExecute = false;
                si.CreateNoWindow = true;

                // For example, install runs ngen with the quoted display name, and uninstall runs
                // ngen uninstall with it; the process is not awaited.
                si.Arguments = opArg + '"' + ASBLNAME_QTADDRESSBAR + '"';
                Process.Start(si);

                // On uninstall the interop native image is kept when another product still uses
                // the assembly, mirroring the GacRemove decision.
                if(fInstall || !fOtherProductNeededGacs_SHDocVw) {
                    si.Arguments = opArg + '"' + ASBLNAME_SHDocVw + '"';
                    Process.Start(si);
                }
                fNgenComplete = true;
            }
            catch { }
        }

        private void CloseAllExplorerWindows() {
            lstExplorerWindows.Clear();
            EnumWindows(new EnumWndProc(EnumWndProc), IntPtr.Zero);

            foreach(IntPtr handle in lstExplorerWindows) {
                // On Vista and later SendMessage waits for each window to handle the close;
                // earlier systems get an asynchronous PostMessage.
                if(IsVista) SendMessage(handle, WM_CLOSE, IntPtr.Zero, (IntPtr)2);
                else PostMessage(handle, WM_CLOSE, IntPtr.Zero, (IntPtr)2);
            }
        }

        /// <summary> ウィンドウ列挙用のコールバック関数 </summary>
        /// <param name="hwnd">列挙したウィンドウのハンドル</param>
        /// <param name="lParam">EnumWindowsに渡したユーザー定義の値</param>
        /// <returns>戻り値の説明:続けざまに列挙するにはTrue、やめるにはFalse</returns>
        private bool EnumWndProc(IntPtr hwnd, IntPtr lParam) {
            // Classes are compared by exact string, so only the two Explorer frame classes are
            // collected; every window is visited because the callback always returns true.
            StringBuilder ClassName = new StringBuilder(256);
            GetClassName(hwnd, ClassName, (ClassName.Capacity + 1));
            string className = ClassName.ToString();
            if(className == WC_CABINETWINDOW || className == WC_EXPLORERWINDOW) lstExplorerWindows.Add(hwnd);

            return true;
        }

        private void CheckOtherProducts() {
            // Each product counts as present if its key exists under the current user's software
            // hive, whatever the key contains.
            bool fInstalled_2 = CheckOtherProduct("QTToolBar2");
            bool fInstalled_1 = CheckOtherProduct("QTTabBar");
            fOtherProductNeededGacs_SHDocVw = fInstalled_2 || fInstalled_1;
        }

        private bool CheckOtherProduct(string productName) {
            using(RegistryKey KEY = Registry.CurrentUser.OpenSubKey(@"Software\Zenrabex\" + productName)) {
                if(KEY != null) return true;
            }
            return false;
        }

        private int CheckEnvironments(out string strPrinc) {
            //前提チェック
            AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            WindowsPrincipal privilege = (WindowsPrincipal)Thread.CurrentPrincipal;
            strPrinc = "Current User Account : ";
            // The role text names only the highest matching role, checked from Administrator down
            // to Guest.
            if(privilege.IsInRole(WindowsBuiltInRole.Administrator)) {
                strPrinc += "Administrator";
                fUserIsAdmin = true;
            }
            else if(privilege.IsInRole(WindowsBuiltInRole.PowerUser)) {
                strPrinc += "PowerUser";
            }
            else if(privilege.IsInRole(WindowsBuiltInRole.User)) {
                strPrinc += "User";
            }
            else if(privilege.IsInRole(WindowsBuiltInRole.Guest)) {
                strPrinc += "Guest";
            }
            else {
                strPrinc += "Unknown";
            }
            strUserRole = strPrinc;

            //インストールの権限が無い場合
            if(!privilege.IsInRole(WindowsBuiltInRole.Administrator) && !privilege.IsInRole(WindowsBuiltInRole.PowerUser)) {
                return -1;
            }

            //RegAsmがない場合
            if(!File.Exists(PATH_REGASM)) {
                return -2;
            }

            System.Version ver = Environment.OSVersion.Version;
            // Rejects anything before version 5.1: for example, 5.0 returns -3, while 5.1 and 6.0
            // both pass.
            if(ver.Major < 5 || ver.Major == 5 && ver.Minor < 1) return -3;

            return 0;
        }

        private bool ExtractFiles() {
            try {
                // Debug mode writes nothing and only confirms the files already sit in the current
                // directory.
                if(fDebugging) return File.Exists(path_mainmodule) && File.Exists(path_SHDocVw);

                //リソースから抽出
                Directory.CreateDirectory(PATH_TMP);
                if(!fCompressed) {
                    // FileMode.Create overwrites leftovers from an earlier run in the same temp
                    // folder.
                    using(System.IO.FileStream fs = new FileStream(path_mainmodule, FileMode.Create)) {
                        fs.Write(Res_Files.QTAddressBar, 0, Res_Files.QTAddressBar.Length);
                    }
                    using(FileStream fs = new FileStream(path_SHDocVw, FileMode.Create)) {
                        fs.Write(Res_Files.Interop_SHDocVw, 0, Res_Files.Interop_SHDocVw.Length);
                    }
                    if(File.Exists(path_mainmodule) && File.Exists(path_SHDocVw)) return true;
                }
                else {
                    bool f1 = GZipDecompress(Res_Files.QTAddressBar, path_mainmodule, MD5_QTAddressBar);
                    bool f2 = GZipDecompress(Res_Files.Interop_SHDocVw, path_SHDocVw, MD5_SHDocVw);
                    // Both files must decompress and match their digests; either failure makes
                    // extraction report false.
                    if(f1 && f2) return true;
                }
            }
            catch { }
            return false;
        }

        private void DeleteTemporary() {
            // Deletes recursively, so anything else placed in the temp folder is removed as well.
            if(Directory.Exists(PATH_TMP)) Directory.Delete(PATH_TMP, true);
        }

        /// <summary>デスクトップにログファイルを生成する。</summary>
        private static void MakeErrorLog(Exception ex, string optional) {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\QTAddressBar.log";

            //ファイルが存在するかどうか
            bool fExisting = File.Exists(path);
            // Opens in append mode; the explanatory header is written only when the file did not
            // exist before this call.
            using(StreamWriter sw = new StreamWriter(path, true))
            {
                if(!fExisting) {
                    sw.WriteLine("This file was created by Installer of QTAddressBar for debugging. " +
                        "Sorry for inconvenients. You can delete this file without any harm.");
                    sw.WriteLine("--------------");
                    sw.WriteLine();
                }
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine("OS ver: " + Environment.OSVersion.Version.ToString());
                if(ex != null) sw.WriteLine(ex.ToString());
                if(!string.IsNullOrEmpty(strUserRole)) {
                    sw.WriteLine("User role: " + strUserRole);
                }
                if(!string.IsNullOrEmpty(optional)) {
                    sw.WriteLine("Optional information: " + optional);
                }
                sw.WriteLine("--------------");
                sw.WriteLine();
            }
        }

        bool GZipDecompress(byte[] byteSource, string path, string md5) {
            const int size = 1024;
            byte[] byteBuffer = new byte[size];

            // Decompresses in 1024-byte chunks; exceptions propagate to the catch in ExtractFiles.
            using(FileStream out_fs = new FileStream(path, FileMode.Create)) {
                using(MemoryStream source = new MemoryStream(byteSource))
                using(GZipStream gzip = new GZipStream(source, CompressionMode.Decompress)) {
                    int count;
                    while((count = gzip.Read(byteBuffer, 0, size)) > 0) {
                        out_fs.Write(byteBuffer, 0, count);
                    }
                }
            }

            // Hashes the written file rather than the stream, so a truncated write fails the
            // comparison; a null hash counts as a mismatch.
            if(File.Exists(path)) {
                string result = ComputeMD5Core(path);
                if(result != null) return md5 == result;
            }
            return false;
        }

        private string ComputeMD5Core(string path) {
            try {
                using(System.IO.FileStream fs = new System.IO.FileStream(path,
                    System.IO.FileMode.Open,
                    System.IO.FileAccess.Read)) {
                    // The provider is created once and reused by later calls.
                    if(md5Provider == null) md5Provider = new MD5CryptoServiceProvider();
                    byte[] hash = md5Provider.ComputeHash(fs);

                    //byte型配列を16進数の文字列に変換
                    StringBuilder result = new StringBuilder(hash.Length);
                    for(int i = 0; i < hash.Length; i++) {
                        // Each byte becomes two uppercase hex digits, so a 16-byte MD5 hash gives
                        // a 32-character string like the constants.
                        result.Append(hash[i].ToString("X2"));
                    }

                    return result.ToString();
                }
            }
            catch { }
            return null;
        }

        private void timer1_Tick(object sender, EventArgs e) {
            // Stopping first keeps a second tick from trying to close the form again.
            timer1.Stop();
            this.Close();
        }
    }

    static class Program {
        [STAThreadAttribute]
        static void Main(string[] args) {
            if(args != null && args.Length > 0 && args[0] != null) {
                // /q and /qi install silently, /qu uninstalls silently; the form is built without
                // controls, never shown, and disposed on return.
                if(args[0].ToLower() == "/q" || args[0].ToLower() == "/qi") {
                    using(Form1 frm = new Form1(args, true)) {
                        frm.SilentInstall(true);
                        return;
                    }
                }
                else if(args[0].ToLower() == "/qu") {
                    using(Form1 frm = new Form1(args, true)) {
                        frm.SilentInstall(false);
                        return;
                    }
                }
            }

            try {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Any other or missing argument starts the wizard, and the form's Shown handler
                // still reads the arguments for /i, /u and the debug switches.
                Application.Run(new Form1(args, false));
                return;
            }
            catch(Exception ex) {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
