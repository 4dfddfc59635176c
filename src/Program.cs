/*
 * Chooses a mode from command-line switches. An argument starting with -i or /i in any case
 * installs the service, -u or /u uninstalls it, and -d or /d runs the application in the console.
 * Anything else runs under the service control manager. Switches are tested in that order, so "/u
 * /i" installs, and prefixes such as "/debug" count as matches.
 */
using System;
using System.Linq;
using Broadbeach.Service.Properties;

namespace Broadbeach.Service
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0 ) {
                if (args.Where(a => a.IsMatch(@"(?i)^(-|/)i")).Any()) {
                    Installer.Install(null, null);
                    return;
                }
                if (args.Where(a => a.IsMatch(@"(?i)^(-|/)u")).Any()) {
                    Installer.Uninstall();
                    return;
                }
                if (args.Where(a => a.IsMatch(@"(?i)^(-|/)d")).Any()) {
                    Run();
                    return;
                }
            }
            // This also covers an empty argument list and arguments that match no switch.
            System.ServiceProcess.ServiceBase.Run(new Service(GetApplication()));
        }

        private static void Run() 
        {
            var app = GetApplication();
            app.Start();

            Console.WriteLine("Press Enter to exit.");
            Console.ReadLine();

            // The application stops only after Enter is pressed, and ReadLine returns null if
            // input is closed.
            app.Stop();
        }

        private static Core.Application GetApplication() {
            var settings = Settings.Default;
            return new Core.Application(
                settings.BaseAddress,
                settings.TeamProjectCollectionUri,
                settings.ScriptPath);
        }
    }
}
