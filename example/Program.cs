/*
 * Prints the ScriptHost's info, then runs the lines of the file named by the only argument as a
 * script, writing to standard output. The exit code is 2 for a wrong argument count, 1 (with the
 * message) when a ScriptException escapes, else 0.
 */
using System;
using System.IO;

namespace Example
{
    /// <summary>Loads Heteroptera as Grasshopper would, prints its info and runs a script (see README).</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe SCRIPT");
                return 2;
            }
            var host = new ScriptHost(Console.Out);
            host.PrintInfo();
            try
            {
                host.Run(File.ReadAllLines(args[0]));
            }
            catch (ScriptException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
