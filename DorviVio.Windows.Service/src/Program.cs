/*
 * Entry point that decides between console mode and service mode. In console mode the arguments
 * are parsed first. A valid Shortcut parameter only prints its four fields and ends the program;
 * otherwise the service is started in-process and kept alive until a key is pressed. In service
 * mode, control passes to the service control manager through ServiceBase.Run. Any exception is
 * logged, and in console mode it is also printed before waiting for a key.
 */
using GalsaRio.Common.Helpers;
using System;
using System.ServiceProcess;

namespace DorviVio.Windows.Service
{
    static class Program
    {
        private static NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Mono's Environment.UserInteractive is always false, and Mono has no service control
        /// manager to run the service: there it always runs in console mode.
        /// </summary>
        private static bool IsConsoleMode => Environment.UserInteractive || Type.GetType("Mono.Runtime") != null;

        static void Main(string[] args)
        {
            try
            {
                if (IsConsoleMode)
                {
                    Console.WriteLine("Checking command line parameters...");

                    var parameters = new CommandLineParametersHandler();
                    // If no Shortcut parameter is given, or its value doesn't split into four
                    // fields, Shortcut stays null and the service starts.
                    parameters.Parse(args);

                    if (parameters.Shortcut != null)
                    {
                        var shortcut = parameters.Shortcut;

                        Console.WriteLine("Detected shortcut parameter, creating shortcut..." +
                            $"\n\t- ActivatorId: {shortcut.ActivatorId}" +
                            $"\n\t- AppUserModelId: {shortcut.AppUserModelId}" +
                            $"\n\t- ExePath: {shortcut.ExePath}" +
                            $"\n\t- ShortcutPath: {shortcut.ShortcutPath}");
                        
                        Console.WriteLine("Exiting...");
                    }
                    else
                    {
                        ESDesktopService service = new ESDesktopService();
                        Console.WriteLine("Starting...");
                        service.Start(args);
                        Console.WriteLine("Press any key to exit...");
                        // Blocks the main thread so the host opened by Start stays up; the process
                        // ends after a key press.
                        Console.ReadKey();
                    }
                }
                else
                {
                    ServiceBase[] ServicesToRun;
                    ServicesToRun = new ServiceBase[]
                    {
                        new ESDesktopService()
                    };
                    // Blocks until the service control manager stops the service; the manager
                    // calls OnStart and OnStop.
                    ServiceBase.Run(ServicesToRun);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                if (IsConsoleMode)
                {
                    Console.WriteLine($"Error - {ex.GetType().Name}: {ex.Message}");
                    Console.WriteLine($"StackTrace: {ex.StackTrace}");
                    Console.WriteLine("Press any key to exit...");
                    Console.ReadKey();
                }
            }
        }
    }
}
