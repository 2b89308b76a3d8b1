/*
 * Reads command-line switches and then does one of four things: sets file permissions on the web
 * site's stylesheet, opens the local web site, runs an unattended backup, or starts the
 * interactive main window. All switches are checked for conflicts before any action runs. Backup
 * and interactive modes both need the shared server object to be connected, either directly with a
 * password or through the connect dialog. Errors are shown to the user, except in backup mode,
 * where they are written to the machine registry.
 */
using Optimum.Library;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
namespace VelreRo
{
    static class Startup
    {
        private const string DoSetupCustomActionArgumentKey = "-s";
        private const string OpenWebSiteArgumentKey = "-o";
        private const string BackupArgumentKey = "-b";
        /// <summary>
        /// This switch takes a value. Any value makes the program connect directly without showing
        /// the dialog, and backup mode requires it.
        /// </summary>
        private const string UserPasswordArgumentKey = "-p";

        [STAThread]
        static void Main(string[] args)
        {
            Server server = VelreRo.Main.Server;

            bool isSetup, openWebSite;

            // Set outside the try so the catch block can tell whether backup mode is on. If an
            // exception is thrown before the switches are parsed, it stays false and the error is
            // shown in a dialog.
            bool backup = false;

            try
            {
                Application.EnableVisualStyles();
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("lt-LT");

                isSetup = args.GetCommandLineArgumentPresence(DoSetupCustomActionArgumentKey);
                openWebSite = args.GetCommandLineArgumentPresence(OpenWebSiteArgumentKey);
                backup = args.GetCommandLineArgumentPresence(BackupArgumentKey);

                string userPassword = args.GetCommandLineArgumentValue(UserPasswordArgumentKey);

                if (isSetup)
                {
                    if (openWebSite || backup || userPassword.HasValue())
                        throw new Exception("Be parametro " + DoSetupCustomActionArgumentKey + " yra nurodytų ir kitų parametrų.");
                }
                if (openWebSite)
                {
                    if (isSetup || backup || userPassword.HasValue())
                        throw new Exception("Be parametro " + OpenWebSiteArgumentKey + " yra nurodytų ir kitų parametrų.");
                }
                if (backup)
                {
                    // A password is allowed here, unlike in the two checks above, because backup
                    // needs one.
                    if (isSetup || openWebSite )
                        throw new Exception("Be parametro " + BackupArgumentKey + " yra nurodytų ir kitų parametrų.");
                }

                if (backup && !userPassword.HasValue())
                    throw new Exception("Nurodytas parametras " + BackupArgumentKey + ", tačiau nenurodytas parameteras " + UserPasswordArgumentKey + ".");


                // Setup passes validation, runs DoSetupCustomAction and then returns.
                if (isSetup)
                {
                    DoSetupCustomAction();
                    return;
                }

                if (openWebSite)
                {
                    // The version is read by position from the second argument, not from the
                    // switch. If -o is given alone, the index is out of range and that exception
                    // is shown as an error.
                    OpenWebSite(args[1]);
                    return;
                }

                // With a password, the program connects to the master database of the local named
                // instance as sa.
                if (userPassword.HasValue())
                    server.Connect(@".\" + VelreRo.Main.SqlServerInstanceName, "master", "sa", userPassword);
                else
                    new Connect().ShowDialog();
                
                // If the server is still not connected, Main returns without opening any window.
                if (server.Connected)
                {
                    Main main = new Main();
                    if (backup)
                    {
                        // Backup runs without Application.Run, so no message loop starts and the
                        // process ends when the backup returns.
                        main.Backup();
                    }
                    else
                    {
                        Application.Run(main);
                    }
                }
            }
            catch (Exception e)
            {
                if (backup)
                {
                    // A failed backup writes the time and the error message to the machine
                    // registry instead of showing a dialog. A successful backup writes nothing
                    // here.
                    ExtensionMethods.SetMachineRegistryValue("Software\\Torbeto\\DBA", "LastBackupDate", DateTime.Now.ToString());
                    ExtensionMethods.SetMachineRegistryValue("Software\\Torbeto\\DBA", "LastBackupErrors", e.Message);
                }
                else
                {
                    e.ShowError();
                }
            }
        }

        private static void DoSetupCustomAction()
        {
            // The site folder name comes from the dotted version with dots replaced by
            // underscores: "14.0" becomes TORBETO14_0.
            ProcessStartInfo info = new ProcessStartInfo("cacls.exe", @"C:\Inetpub\wwwroot\TORBETO{0}\Style\style.css /E /P aspnet:C".Arguments(DbVersion.Current.Replace(".", "_")));

            // The window is hidden and standard error is captured, so that a nonzero exit code
            // from cacls can be reported with cacls's own error text in the thrown exception.
            info.CreateNoWindow = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;
            info.UseShellExecute = false;
            info.RedirectStandardError = true;

            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                if (p.HasExited && p.ExitCode != 0)
                {
                    throw new Exception($"Nepavyko vartotojui ASPNET suteikti teisę modifikuoti programos išvaizdą. Skaitykite klaidos detalizavimą žemiau.\n\n{p.StandardError.ReadToEnd()}");
                }
            }
        }

        private static void OpenWebSite(string version)
        {
            Process process = new Process();
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.FileName = "iexplore.exe";
            // The version text is inserted as given. Unlike the setup path, dots are not replaced,
            // so the caller must pass the folder form.
            process.StartInfo.Arguments = "http://localhost/TORBETO{0}".Arguments(version);
            process.Start();
        }            
    }

    static class DbVersion
    {
        public static string Current
        {
            get
            {
                return "14.0";
            }
        }
        /// <summary>
        /// Each getter builds a new list, so a caller can change the list it gets without affecting
        /// later reads. Only the current version is listed here.
        /// </summary>
        public static List<string> Copyable
        {
            get
            {
                return new List<string>() { Current };
            }
        }
        public static List<string> Upgradable
        {
            get
            {
                return new List<string>() { "12.4" };
            }
        }
    }

    public enum DbStatus
    {
        /// <summary>
        /// Undefined is the first member, so it is the value of any DbStatus that was never
        /// assigned.
        /// </summary>
        Undefined,
        UnderPreparation,
        ReadyToUse,
        Closed
    }
}
