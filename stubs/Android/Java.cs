// Stand-in for the Java types Mono.Android binds, as far as DocuApp.Droid calls them.
using System;

namespace Java.Lang
{
    public class Object
    {
    }

    public class Runnable : Object
    {
        private readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public void Run()
        {
            _action();
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public bool SetReadable(bool readable)
        {
            return System.IO.File.Exists(AbsolutePath);
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Resource ids come from aapt at build time; nothing is renumbered at run time.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
