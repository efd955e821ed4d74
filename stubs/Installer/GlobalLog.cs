// Stand-in for the installer program's log: each entry is written as one line to standard error.
using System;

namespace Installer.InstallerUtil
{
    public static class GlobalLog
    {
        public enum LogLevel
        {
            Error
        }

        public static void Log(LogLevel level, string message)
        {
            Console.Error.WriteLine(String.Format("{0}: {1}", level, message));
        }
    }
}
