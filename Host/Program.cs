// The start: a console program doing the engine's part (see README.md).
using System;

namespace Host
{
    public static class HostProgram
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Host: the engine stand-in's loop is not here yet; nothing to run.");
            return 0;
        }
    }
}
