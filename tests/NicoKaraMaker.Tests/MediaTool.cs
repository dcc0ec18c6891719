using System.Diagnostics;
using Xunit;

namespace NicoKaraMaker.Tests
{
    /// <summary>Runs ffmpeg or ffprobe quietly for the tests' movies.</summary>
    internal static class MediaTool
    {
        /// <summary>Runs the tool, asserts that it succeeded, and returns its trimmed output.</summary>
        public static string Run(string oTool, string oArguments)
        {
            ProcessStartInfo tInfo = new ProcessStartInfo(oTool, "-v error " + oArguments);
            tInfo.UseShellExecute = false;
            tInfo.RedirectStandardOutput = true;
            tInfo.RedirectStandardError = true;
            using (Process tProcess = Process.Start(tInfo))
            {
                string tOutput = tProcess.StandardOutput.ReadToEnd();
                string tError = tProcess.StandardError.ReadToEnd();
                tProcess.WaitForExit();
                Assert.True(tProcess.ExitCode == 0, oTool + " " + oArguments + "\n" + tError);
                return tOutput.Trim();
            }
        }
    }
}
