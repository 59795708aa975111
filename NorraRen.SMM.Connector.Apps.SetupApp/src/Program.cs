/*
 * Entry point of the setup tool. It creates the logger and makes sure the process is elevated,
 * relaunching itself through the shell if needed. It then shows the main form on an STA thread.
 */
using NorraRen.SMM.Connector.Core;
using Serilog;
using System.Diagnostics;
using System.Security.Principal;

namespace NorraRen.SMM.Connector.Apps.SetupApp
{
    internal static class Program
    {
        public static ILogger Logger { get; private set; }
        
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
       
        [STAThread]
        private static void Main()
        {
            // Set before the form exists, since the install manager writes through Program.Logger.
            Logger = Core.Core.LoggingProvider.GetLogger("SetupApp");
            
            AdminRelauncher();
            AdminRelauncher();
            
            ApplicationConfiguration.Initialize();
            Application.Run(new MainForm());
        }

        
        private static bool IsRunAsAdmin()
        {
            try
            {
                var id = WindowsIdentity.GetCurrent();
                var principal = new WindowsPrincipal(id);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                // Any failure to read the identity counts as not elevated, which leads to a
                // relaunch attempt.
                return false;
            }
        }

        private static void AdminRelauncher()
        {
            if (!IsRunAsAdmin())
            {
                var processInfo = new ProcessStartInfo();
                processInfo.UseShellExecute = true;
                processInfo.WorkingDirectory = Environment.CurrentDirectory;
                processInfo.FileName = Environment.ProcessPath;
                // The runas verb together with shell execute asks Windows to elevate the same
                // executable.
                processInfo.Verb = "runas";

                try
                {
                    Process.Start(processInfo);
                    // The unelevated instance ends here once the elevated copy has been started.
                    Environment.Exit(0);
                }
                catch (Exception ex)
                {
                    // Reached if the start fails, for instance when the elevation prompt is
                    // declined; execution then continues without elevation.
                    Console.WriteLine("This program must be run as an administrator! \n\n" + ex.ToString());
                }
            }
        }
    }
}
