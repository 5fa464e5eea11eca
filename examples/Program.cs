/*
 * Picks an example by the first argument and returns the process exit code: 0 once the chosen
 * example has run, 2 with a usage line on standard error otherwise. Every example but logging
 * receives only the arguments after its name.
 */
using System;
using System.Linq;

namespace Examples
{
    /// <summary>
    /// Runs the example named by the first argument: Examples.exe logging
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments the empty string matches no case and falls through to the usage
            // message below.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "logging":
                    LoggingExample.Run(args);
                    return 0;
                case "onvio":
                    OnvioExample.Run(args.Skip(1).ToArray());
                    return 0;
                case "samba":
                    SambaExample.Run(args.Skip(1).ToArray());
                    return 0;
                case "encode":
                    EncodeExample.Run(args.Skip(1).ToArray());
                    return 0;
                // An unknown or missing example name reaches this branch; the distinct exit code 2
                // separates it from a run that completed.
                default:
                    Console.Error.WriteLine("usage: Examples.exe logging|onvio|samba|encode");
                    return 2;
            }
        }
    }
}
