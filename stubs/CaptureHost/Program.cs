// Stand-in for the capture host program that loads the Dropbox output add-in. It is the host's
// side of the SNAGITLib interfaces and no more: a capture (an image or a video) over the file
// given on the command line, the output options, async output, a status reporter that prints,
// and the preferences folders. It creates the add-in's class by name, as the host creates it by
// its class id, initialises it on the UI thread, prints its output menu and then runs the menu
// item given, or Output, with a dispatcher loop on that thread. The SNAGITLib interfaces are the
// add-in's own files compiled in here; as embedded interop types they match by GUID.
//   CaptureHost FILE [MENU_ID] [--editor]
// --editor makes the output come from the host's editor (progress goes to the status reporter).
using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using SNAGITLib;

namespace CaptureHost
{
    static class Program
    {
        const string AddInClass = "Dropbox.CDropbox, Dropbox";

        [STAThread]
        static int Main(string[] args)
        {
            var options = args.Where(a => a.StartsWith("--")).ToList();
            args = args.Where(a => !a.StartsWith("--")).ToArray();
            if (args.Length == 0 || !File.Exists(args[0]))
            {
                Console.WriteLine("usage: CaptureHost FILE [MENU_ID] [--editor]");
                return 2;
            }

            var exitCode = 0;
            var dispatcher = Dispatcher.CurrentDispatcher;
            var host = new SnagIt(Path.GetFullPath(args[0]), options.Contains("--editor"), dispatcher);
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                try
                {
                    var addIn = Activator.CreateInstance(Type.GetType(AddInClass, true));
                    ((IComponentInitialize)addIn).InitializeComponent(host, null, componentInitializeType.cirUnused);
                    var prefs = new OutputPreferences();
                    Console.WriteLine("preferences: " + prefs.PreferencesDir);
                    ((IComponentWantsCategoryPreferences)addIn).SetComponentCategoryPreferences(prefs);
                    Console.WriteLine("menu: " + ((IOutputMenu)addIn).GetOutputMenuData());

                    if (args.Length > 1)
                    {
                        Console.WriteLine("menu item " + args[1]);
                        ((IOutputMenu)addIn).SelectOutputMenuItem(args[1]);
                    }
                    else
                    {
                        Console.WriteLine("output " + host.FilePath);
                        ((IOutput)addIn).Output();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    exitCode = 1;
                    host.IsOutputRunning = false;
                }
                // An async output ends the loop when it finishes.
                if (!host.IsOutputRunning)
                    dispatcher.InvokeShutdown();
            }));
            Dispatcher.Run();
            Console.WriteLine("done");
            return exitCode;
        }
    }
}
