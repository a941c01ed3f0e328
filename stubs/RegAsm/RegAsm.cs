// Stand-in for RegAsm.exe: "RegAsm path" and "RegAsm /u path" load the assembly and write an error on
// stderr when it cannot be loaded. There is no COM registry here to write to.
using System;
using System.Reflection;

static class RegAsm
{
    static int Main(string[] args)
    {
        string path = args[args.Length - 1];
        try
        {
            Assembly.LoadFrom(path).GetTypes();
            Console.WriteLine((args[0] == "/u" ? "Unregistered " : "Registered ") + path);
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine("RegAsm : error : " + ex.Message);
            return 100;
        }
    }
}
