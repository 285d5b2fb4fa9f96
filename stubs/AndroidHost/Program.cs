// Stands in for the phone: the console program that starts the app and lets a user (or a script on
// standard input) see its screen and use it, one command a line.
using System;
using VELTEVEX.PelvoTia.Mobile.Droid;

namespace AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var phone = Phone.StartApp())
            {
                Console.WriteLine(phone.Screen());
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                        break;
                    Console.WriteLine("> " + line);
                    Console.WriteLine(phone.Do(line));
                }
            }
            return 0;
        }
    }

    public sealed partial class Phone
    {
        /// <summary>Starts the app's MainActivity, as the program does, with its data in the given folders (null: the settings' own).</summary>
        public static Phone StartApp(string dataFolder = null, string backendFolder = null)
            => Start(() => new MainActivity(), dataFolder, backendFolder);
    }
}
