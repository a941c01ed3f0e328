/*
 * Tests the RegisterQTAddressBar installer, both by showing Form1 in-process and by running the
 * built program under mono, and checks Mono's global assembly cache with gacutil -l. Helpers
 * create the wizard, click Next and pump messages so each step's work finishes before private
 * labels are read through reflection. Most tests first put the cache in a known state with a
 * silent switch, because all tests share the same cache. Some tests swap the runtime's RegAsm.exe,
 * a registry key or the temporary folder to force failure pages, and restore them in finally
 * blocks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using RegisterQTAddressBar;
using Xunit;

/// <summary>The installer's jobs, through Form1 and the built program; they change Mono's GAC.</summary>
public class InstallerTests
{
    /// <summary>
    /// Holds the built program and its DLLs, and is the working directory of every child process.
    /// </summary>
    static readonly string BuildDir = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// The installer's extraction folder. The trailing backslash is trimmed wherever the path is
    /// used as a file name.
    /// </summary>
    static readonly string TempDir = Path.Combine(Path.GetTempPath(), "TEMP_QTAddressBar\\");
    /// <summary>
    /// The RegAsm.exe next to the running runtime, which some tests move away or replace.
    /// </summary>
    static readonly string Regasm = Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "RegAsm.exe");
    /// <summary>
    /// English and Japanese texts are read straight from the installer's resources, so the checks
    /// follow any change to them.
    /// </summary>
    static readonly ResourceManager En = new ResourceManager("RegisterQTAddressBar.ResEn", typeof(Form1).Assembly);
    static readonly ResourceManager Ja = new ResourceManager("RegisterQTAddressBar.ResJa", typeof(Form1).Assembly);

    static string Run(string file, string args, string user = null)
    {
        // When a user is given, the command runs as that user through runuser.
        ProcessStartInfo si = user == null ? new ProcessStartInfo(file, args)
            : new ProcessStartInfo("runuser", "-u " + user + " -- " + file + " " + args);
        si.UseShellExecute = false;
        si.RedirectStandardOutput = true;
        si.WorkingDirectory = BuildDir;
        using (Process p = Process.Start(si))
        {
            // All output is read before WaitForExit, so a child blocked on a full pipe cannot hang
            // the wait.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    static void Silent(string sw)
    {
        Run("mono", "RegisterQTAddressBar.exe " + sw);
    }

    static bool InGac(string name)
    {
        // gacutil -l prints full names, which begin with the simple name followed by ", Version=".
        return Run("gacutil", "-l " + name).Contains(name + ", Version=");
    }

    static void Pump()
    {
        // About 200 ms of message pumping, so the form's queued work can run.
        for (int i = 0; i < 20; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    static T Get<T>(Form1 form, string field)
    {
        return (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    static Form1 Wizard(params string[] args)
    {
        Form1 form = new Form1(args, false);
        form.Show();
        Pump();
        return form;
    }

    static void Next(Form1 form)
    {
        Get<Button>(form, "buttonNext").PerformClick();
        Pump();
    }

    static void AssertPage(Form1 form, string status, string instruct)
    {
        Assert.Equal(En.GetString(status), Get<Label>(form, "labelEndStatus").Text);
        // A null instruct expects an empty instruction label.
        Assert.Equal(instruct == null ? string.Empty : En.GetString(instruct), Get<Label>(form, "labelInstruct").Text);
        form.Close();
    }

    [Fact]
    public void WizardInstallsWithNextNext()
    {
        // Uninstalls first, so Next, Next starts from a cache without the assemblies.
        Silent("/qu");
        Form1 form = Wizard();
        Next(form);
        Next(form);
        AssertPage(form, "success_Install", "msg_SuccessInstall");
        Assert.True(InGac("QTAddressBar") && InGac("Interop.SHDocVw"));
        // After a successful install, the temporary extraction folder is gone.
        Assert.False(Directory.Exists(TempDir));
    }

    [Fact]
    public void WizardUninstallClosesFileManagerWindowsOnly()
    {
        Silent("/qi");
        // Two windows with the file manager's X classes and one with another class.
        Process cabinet = Process.Start("xterm", "-class CabinetWClass");
        Process explore = Process.Start("xterm", "-class ExploreWClass");
        Process other = Process.Start("xterm", "-class Other");
        // Gives the windows time to appear before the wizard looks for them.
        Thread.Sleep(1500);
        Form1 form = Wizard();
        Next(form);
        // Ticking the box turns the second Next into an uninstall.
        Get<CheckBox>(form, "checkBoxUninstall").Checked = true;
        Next(form);
        AssertPage(form, "success_Uninstall", null);
        Assert.True(cabinet.WaitForExit(5000) && explore.WaitForExit(5000));
        Assert.False(other.HasExited);
        other.Kill();
        Assert.False(InGac("QTAddressBar") || InGac("Interop.SHDocVw"));
    }

    [Fact]
    public void UninstallKeepsInteropWhenSiblingProductIsThere()
    {
        Silent("/qi");
        // The presence of a sibling product's key tells uninstall to keep the shared
        // Interop.SHDocVw assembly.
        Registry.CurrentUser.CreateSubKey(@"Software\Zenrabex\QTTabBar").Close();
        try
        {
            using (Form1 form = new Form1(new[] { "/qu" }, true))
            {
                form.SilentInstall(false);
            }
            Assert.False(InGac("QTAddressBar"));
            Assert.True(InGac("Interop.SHDocVw"));
        }
        finally
        {
            // Removes the whole parent key, so later tests see no sibling product.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Zenrabex");
        }
    }

    [Fact]
    public void SwitchesInstallAndUninstallWhenShown()
    {
        // Upper-case /I works like the lower-case switches, and each action runs as soon as the
        // wizard is shown.
        AssertPage(Wizard("/I"), "success_Install", "msg_SuccessInstall");
        Assert.True(InGac("QTAddressBar"));
        AssertPage(Wizard("/u"), "success_Uninstall", null);
        Assert.False(InGac("QTAddressBar"));
    }

    [Fact]
    public void DebugSwitchesTakeTheDllsFromTheCurrentDirectory()
    {
        string empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qtab-empty")).FullName;
        try
        {
            Silent("/qu");
            // Debug switches take the DLLs from the current directory, which is empty here, so
            // extraction fails.
            Environment.CurrentDirectory = empty;
            AssertPage(Wizard("/debug-i"), "failed_Install", "error_FailedExtract");
            // Without DLLs that gacutil takes, the GAC step fails.
            File.WriteAllText(Path.Combine(empty, "QTAddressBar.dll"), "not an assembly");
            File.WriteAllText(Path.Combine(empty, "Interop.SHDocVw.dll"), "not an assembly");
            AssertPage(Wizard("/debug-i"), "failed_Install", "error_InstallFailed");

            // From the build directory the real DLLs are found and installed.
            Environment.CurrentDirectory = BuildDir;
            Wizard("/debug-i").Close();
            Assert.True(InGac("QTAddressBar") && InGac("Interop.SHDocVw"));
            // The debug run leaves the DLLs where it found them.
            Assert.True(File.Exists(Path.Combine(BuildDir, "QTAddressBar.dll")));
            AssertPage(Wizard("/debug-u"), "success_Uninstall", null);
            Assert.False(InGac("QTAddressBar"));
        }
        finally
        {
            Environment.CurrentDirectory = BuildDir;
            Directory.Delete(empty, true);
        }
    }

    [Fact]
    public void SilentSwitchesInstallAndUninstall()
    {
        Silent("/q");
        Assert.True(InGac("QTAddressBar") && InGac("Interop.SHDocVw"));
        Silent("/qu");
        Assert.False(InGac("QTAddressBar") || InGac("Interop.SHDocVw"));
        Silent("/QI");
        Assert.True(InGac("QTAddressBar"));

        // A RegAsm that reports an error on uninstall shows no dialog: the silent run ends.
        File.Move(Regasm, Regasm + ".away");
        // A shell script that only writes to stderr takes RegAsm's place.
        File.WriteAllText(Regasm, "#!/bin/sh\necho error >&2\n");
        Run("chmod", "+x " + Regasm);
        try
        {
            ProcessStartInfo si = new ProcessStartInfo("mono", "RegisterQTAddressBar.exe /qu");
            si.WorkingDirectory = BuildDir;
            si.UseShellExecute = false;
            using (Process p = Process.Start(si))
            {
                // Waits 30 seconds and then kills the process, so a run that hangs on a dialog
                // fails the test instead of blocking it.
                bool exited = p.WaitForExit(30000);
                if (!exited) p.Kill();
                Assert.True(exited);
            }
        }
        finally
        {
            File.Delete(Regasm);
            File.Move(Regasm + ".away", Regasm);
        }
    }

    [Fact]
    public void ChecksStopTheRunOnTheirFailurePages()
    {
        // A user who is neither Administrator nor PowerUser installs nothing.
        Silent("/qu");
        string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qtab-nobody")).FullName;
        // The nobody user needs a readable copy of the X authority file to open the display.
        File.Copy(Environment.GetEnvironmentVariable("XAUTHORITY"), Path.Combine(home, "xauth"), true);
        Run("chmod", "-R 777 " + home);
        // The run as nobody prints nothing, and the cache stays without QTAddressBar.
        Assert.Equal(string.Empty, Run("env", "HOME=" + home + " XAUTHORITY=" + home + "/xauth mono RegisterQTAddressBar.exe /qi", "nobody"));
        Assert.False(InGac("QTAddressBar"));

        // With RegAsm missing, the wizard stops on its failure page at once and keeps Next
        // disabled.
        File.Move(Regasm, Regasm + ".away");
        try
        {
            Form1 form = Wizard();
            Assert.False(Get<Button>(form, "buttonNext").Enabled);
            AssertPage(form, "failed_Application", "error_RegAsm");
        }
        finally
        {
            File.Move(Regasm + ".away", Regasm);
        }

        // The temporary folder's name is taken by a file, so nothing can be extracted.
        File.WriteAllText(TempDir.TrimEnd('\\'), string.Empty);
        try
        {
            Form1 form = Wizard();
            Next(form);
            Next(form);
            AssertPage(form, "failed_Install", "error_FailedExtract");
        }
        finally
        {
            File.Delete(TempDir.TrimEnd('\\'));
        }
    }

    [Fact]
    public void TextsAreJapaneseForJapaneseCulturesOnly()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        try
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
            Form1 form = Wizard();
            Assert.Equal(Ja.GetString("title_Start1"), Get<Label>(form, "labelTitle").Text);
            Assert.Equal(Ja.GetString("title_Uninstall"), Get<CheckBox>(form, "checkBoxUninstall").Text);
            form.Close();

            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            form = Wizard();
            Assert.Equal(En.GetString("msg_Prepared"), Get<Label>(form, "labelSelectAction").Text);
            // Checked as a literal, line break included, besides the resource lookups.
            Assert.Equal("Welcome to the Setup Wizard\r\nof QTAddressBar", Get<Label>(form, "labelTitle").Text);
            form.Close();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ExitClosesTheWizard()
    {
        Form1 form = Wizard();
        // Exit disposes the form rather than only hiding it.
        Get<Button>(form, "buttonExit").PerformClick();
        Assert.True(form.IsDisposed);
    }
}
