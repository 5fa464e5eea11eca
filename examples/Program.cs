using System;

namespace Examples
{
    /// <summary>
    /// Runs the example named by the first argument: Examples.exe logging
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "logging":
                    LoggingExample.Run(args);
                    return 0;
                default:
                    Console.Error.WriteLine("usage: Examples.exe logging");
                    return 2;
            }
        }
    }
}
