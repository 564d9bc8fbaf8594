// The start: runs the node named on the command line, one frame a line of standard input,
// and prints its outputs after each frame.
using System;
using Newtonsoft.Json;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The node name must be given, or args[0] throws.
            NodeHost host = new NodeHost(args[0]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Blank lines run no frame and print nothing.
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(host.Frame(line).ToString(Formatting.None));
                }
            }
        }
    }
}
