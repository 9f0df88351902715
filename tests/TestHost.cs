using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Sage.AOF;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportAccessor.Tests
{
    /// <summary>
    /// A host install of the tests' own, laid out anew from stubs/sample for each test. TSPATH_ROOT
    /// points at it in the managed and in the native environment.
    /// </summary>
    internal static class TestHost
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ReportAccessorTests-" + Environment.ProcessId);

        [DllImport("libc.so.6", CharSet = CharSet.Ansi)]
        private static extern int setenv(string name, string value, int overwrite);

        static TestHost()
        {
            Environment.SetEnvironmentVariable("TSPATH_ROOT", Root);
            setenv("TSPATH_ROOT", Root, 1);
        }

        public static string DataFolder
        {
            get { return Path.Combine(Root, "Data", "SampleCo"); }
        }

        /// <summary>
        /// Lays the sample install out anew, after the finalizers of earlier connections have run
        /// (a failed one closes the native data folder when it is finalized), with no session.
        /// </summary>
        public static void Reset()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            new WorkingSet().RemoveValue(Constants.Session, WorkingSetScope.ThreadGroup);
            if (Directory.Exists(Root))
            {
                Directory.Delete(Root, true);
            }
            string sample = Path.Combine(AppContext.BaseDirectory, "sample");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(Root, Path.GetRelativePath(sample, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>
        /// Writes a host table below the root; '|' separates the values of a line.
        /// </summary>
        public static void Write(string relativePath, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Root, relativePath), lines.Select(line => line.Replace('|', '\t')));
        }

        public static SecureString Password(string text)
        {
            var password = new SecureString();
            foreach (char character in text)
            {
                password.AppendChar(character);
            }
            return password;
        }
    }
}
