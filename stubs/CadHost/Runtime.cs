// Stand-in for the CAD host: what the host's runtime offers a plug-in that it loads.
using System;

namespace ZwSoft.ZwCAD.Runtime
{
    /// <summary>
    /// The host creates the plug-in's class that implements this, calls Initialize once it is
    /// loaded and Terminate when the host closes.
    /// </summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>
    /// Marks a method that the host runs as the command of the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }
}
