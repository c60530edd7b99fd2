// The example host: it does the CAD host's part for the plug-in, on top of the host's stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using ZwSoft.ZwCAD.Runtime;

namespace ScreenMenuNet.Example
{
    internal static class Program
    {
        /// <summary>
        /// Creates the plug-in's application and initializes it, runs the commands named on standard
        /// input, one a line, and terminates it at the end of input. A command's prompts read the
        /// lines that follow it.
        /// </summary>
        private static void Main()
        {
            var app = new MenuExtensionApp();
            app.Initialize();
            var commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (MethodInfo method in typeof(MenuExtensionApp).GetMethods())
            {
                var attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                if (attribute != null)
                    commands[attribute.GlobalName] = method;
            }

            string sLine;
            while ((sLine = Console.ReadLine()) != null)
            {
                string sName = sLine.Trim();
                MethodInfo command;
                if (sName.Length == 0)
                    continue;
                if (!commands.TryGetValue(sName, out command))
                {
                    Console.WriteLine("\nerror: unknown command " + sName);
                    continue;
                }
                try
                {
                    command.Invoke(command.IsStatic ? null : app, null);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine("\nerror: " + sName + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                }
            }
            app.Terminate();
        }
    }
}
