// Stand-in for System.EnterpriseServices.Internal.Publish: Mono's GacInstall and GacRemove throw
// NotImplementedException, so these two hand on to Mono's gacutil and throw when it fails.
using System.Diagnostics;
using System.Reflection;

namespace System.EnterpriseServices.Internal
{
    public class Publish
    {
        public void GacInstall(string AssemblyPath)
        {
            Gacutil("-i \"" + AssemblyPath + "\"");
        }

        public void GacRemove(string AssemblyPath)
        {
            Gacutil("-u \"" + AssemblyName.GetAssemblyName(AssemblyPath).FullName + "\"");
        }

        static void Gacutil(string arguments)
        {
            ProcessStartInfo si = new ProcessStartInfo("gacutil", arguments);
            si.UseShellExecute = false;
            si.RedirectStandardOutput = true;
            using (Process gacutil = Process.Start(si))
            {
                string output = gacutil.StandardOutput.ReadToEnd();
                gacutil.WaitForExit();
                if (gacutil.ExitCode != 0)
                {
                    throw new InvalidOperationException("gacutil " + arguments + ": " + output);
                }
            }
        }
    }
}
