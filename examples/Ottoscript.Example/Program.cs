/*
 * Command-line runner that picks the script provider whose keywords include the first argument,
 * runs the file named by the second argument, then evaluates each further argument and prints its
 * value.
 */
using System;
using System.Linq;
using Ottoscript.IronPython;

namespace Ottoscript.Example
{
    public static class Program
    {
        private static readonly InstanceProvider[] Providers = { new IronPythonProvider() };

        public static int Main(string[] args)
        {
            var provider = Providers.FirstOrDefault(p => p.GetKeywords().Contains(args[0]));
            if (provider == null)
            {
                Console.Error.WriteLine("No provider for the keyword {0}.", args[0]);
                return 1;
            }
            var instance = provider.Provide();
            instance.AddFile(args[1]);
            // Arguments after the file run in the same instance, so they can use names the file
            // defined.
            foreach (var code in args.Skip(2))
            {
                Console.WriteLine(instance.AddString(code, "<argument>").ToString());
            }
            return 0;
        }
    }
}
