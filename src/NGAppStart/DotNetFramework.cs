/*
 * Tells whether two assemblies, given by full strong name, can be loaded into the running process.
 * CheckHealth loads them in turn and turns a failure into false instead of an exception.
 */
using System;
using System.Reflection;

namespace NGAppStart
{
    public class DotNetFramework
    {
        static readonly string[] _RequiredAssemblies = new string[]
        {
            "System.Core, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089",
            "System.Xml.Linq, Version=3.5.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"
        };

        public static bool CheckHealth()
        {
            try
            {
                foreach (string assemblyName in _RequiredAssemblies)
                {
                    Assembly.Load(assemblyName);
                }
            }
            catch
            {
                // Any exception ends the loop, so names after the failing one go unchecked.
                return false;
            }
            return true;
        }
    }
}
