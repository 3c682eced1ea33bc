/*
 * The stand-in for the phone and the Xamarin.Forms platform renderer, as a console program:
 *   dotnet run --project stubs/Device -- [WEB_SERVICE_ADDRESS]   (default http://127.0.0.1:8000/api)
 * It starts the app, prints the screen, then reads commands (see Phone.cs) line by line from
 * standard input, typed or piped from a file, until "quit" or the end of the input. Empty lines and
 * lines starting with # are skipped. An exception that the app lets out ends the program, as the
 * phone would close the app.
 */
using System;

namespace calronor.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "http://127.0.0.1:8000/api";
            bool piped = Console.IsInputRedirected;
            try
            {
                var phone = Phone.Start(address);
                Console.Write(phone.Execute(""));
                while (true)
                {
                    if (!piped)
                        Console.Write("> ");
                    var line = Console.ReadLine();
                    if (line == null || line.Trim() == "quit")
                        break;
                    if (line.Trim() == "" || line.TrimStart().StartsWith("#"))
                        continue;
                    if (piped)
                        Console.WriteLine("> " + line.Trim());
                    try
                    {
                        Console.Write(phone.Execute(line));
                    }
                    catch (CommandException e)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("The app has stopped: " + e);
                return 1;
            }
        }
    }
}
