using System;
using System.Collections.Generic;

namespace JTToDocx
{
    class Program
    {
        /// <summary>
        /// Reads setup.ini through Settings and prints the app identity and the dependency lists.
        /// Returns 1 when setup.ini is missing or incomplete.
        /// </summary>
        static int Main()
        {
            Settings settings = Settings.Instance;
            if (settings.INIFailure)
            {
                Console.Error.WriteLine("setup.ini beside the program is missing or incomplete.");
                return 1;
            }
            Console.WriteLine("AppStore: " + settings.AppStore);
            Console.WriteLine("AppID: " + settings.AppID);
            Console.WriteLine("ExtensionID: " + settings.ExtensionID);
            Program.WriteDepends("Viewer JS Depends", settings.ViewerJSDepends);
            Program.WriteDepends("Framework JS Depends", settings.FrameworkJSDepends);
            Program.WriteDepends("Viewer Web Worker JS Depends", settings.ViewerWebWorkerJSDepends);
            Program.WriteDepends("CSS Depends", settings.CSSDepends);
            return 0;
        }

        /// <summary>
        /// Prints a section name, then its entries one a line, each followed by its type where it has one.
        /// </summary>
        private static void WriteDepends(string section, IList<Tuple<string, string>> depends)
        {
            Console.WriteLine(section + ":");
            foreach (Tuple<string, string> depend in depends)
            {
                Console.WriteLine("  " + depend.Item1 + (depend.Item2 == string.Empty ? "" : " " + depend.Item2));
            }
        }
    }
}
