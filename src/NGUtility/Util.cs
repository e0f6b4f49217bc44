/*
 * Reports whether the operating system, not the current process, is 64-bit.
 */
using System;

namespace NGUtility
{
    class Util
    {
        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
