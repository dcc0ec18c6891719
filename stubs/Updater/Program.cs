// Stand-in for the updater program that UpdaterLauncher starts beside NicoKaraMaker.exe.
// The real one asks an update server that cannot be reached here; this one only records
// the arguments it was given, one line each, in "Updater.log" beside itself.
using System;
using System.IO;

namespace Updater
{
    public static class Program
    {
        public static int Main(string[] oArgs)
        {
            string tLogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.log");
            File.AppendAllLines(tLogPath, oArgs);
            return 0;
        }
    }
}
