using System;
using System.IO;
using System.Threading;
using RegServerControl;

namespace RegServerControl.Example
{
    /// <summary>
    /// Uses the library as the registration console does: machine ID, module list, INI file, log.
    /// The one optional argument is a SQL Server connection string for the SKWMS_REG module list.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string sysId = Computer.CreateSysID();
            Console.WriteLine("Machine ID: " + sysId);

            var modules = args.Length == 1 ? RegStrInfo.GetDataInfo(args[0]) : RegStrInfo.GetDataInfo();
            foreach (DataInfo module in modules)
                Console.WriteLine($"{module.Mkbh}\t{module.Mkmch}\t{module.State}");

            var ini = new IniReadorWrite(Path.Combine(Environment.CurrentDirectory, "RegServerControl.ini"));
            ini.WriteValue("Computer", "SysID", sysId);
            Console.WriteLine("INI SysID: " + ini.ReadValue("Computer", "SysID", "(none)"));

            WriteLog.Write("Example run, machine ID " + sysId);
            // WriteLog writes on the thread pool; give it time before the process ends.
            Thread.Sleep(1000);
        }
    }
}
