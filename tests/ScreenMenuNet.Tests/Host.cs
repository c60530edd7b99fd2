using System;
using System.IO;
using Xunit;

// The tests share the host's one document, its standard input and output.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ScreenMenuNet.Tests
{
    /// <summary>
    /// Runs code as the host does: the command line reads the given input, and what the host
    /// writes to its output is returned.
    /// </summary>
    internal static class Host
    {
        public static string Run(Action action, string input = "")
        {
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            var output = new StringWriter();
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }
    }
}
