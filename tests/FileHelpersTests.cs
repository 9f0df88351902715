/*
 * Opens a connection to the sample data folder with two extra JCM-type files, then checks the
 * names, location, descriptor and ask-file flag reported per file extension, and the exceptions
 * for a type or code with no file.
 */
using System;
using System.IO;
using System.Linq;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    /// <summary>
    /// FileHelpers asks the native library about the data folder that a connection opened.
    /// </summary>
    public class FileHelpersTests : IDisposable
    {
        private readonly DataConnectionProvider connection;

        public FileHelpersTests()
        {
            TestHost.Reset();
            // The two files differ in the case of their extension, so the jcm listing must match
            // both.
            File.WriteAllText(Path.Combine(TestHost.DataFolder, "Master.JCM"), "");
            File.WriteAllText(Path.Combine(TestHost.DataFolder, "Current.jcm"), "");
            // xUnit builds one instance per test, so each test gets a freshly opened connection
            // here, and Dispose closes it after the test.
            connection = new DataConnectionProvider("admin", TestHost.Password("admin1"), TestHost.DataFolder);
            connection.EstablishConnection();
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        [Fact]
        public void FileNamesAreListedOnceAndByCode()
        {
            // The listing order is not fixed, hence the sort. Code cur selects only Current, and
            // an empty code with apm gives Master.
            Assert.Equal(new[] { "Current", "Master" }, FileHelpers.GetDefaultFileNamesForFileExtension("jcm").OrderBy(name => name));
            Assert.Equal(new[] { "Current" }, FileHelpers.GetFileNamesForFileExtensionAndCode("JCM", "cur"));
            Assert.Equal(new[] { "Master" }, FileHelpers.GetFileNamesForFileExtensionAndCode("apm", ""));
        }

        [Fact]
        public void NoFileOfTheTypeThrowsTheNativeError()
        {
            // The exception message names the extension that was asked for, and an unmatched code
            // throws as well instead of giving an empty list.
            var error = Assert.Throws<Exception>(() => FileHelpers.GetDefaultFileNamesForFileExtension("xyz"));
            Assert.Contains("xyz", error.Message);
            Assert.Throws<Exception>(() => FileHelpers.GetFileNamesForFileExtensionAndCode("jcm", "zz"));
        }

        [Fact]
        public void LocationDescriptorAndAskFileComeFromTheHost()
        {
            Assert.Equal(TestHost.DataFolder, FileHelpers.GetFileLocationForFileExtension("jcm"));
            Assert.Equal("Job cost master", FileHelpers.GetFileDescriptorForFileExtension("jcm"));
            // An extension with no descriptor gives an empty string rather than an exception,
            // unlike the name lookups above.
            Assert.Equal("", FileHelpers.GetFileDescriptorForFileExtension("xyz"));
            Assert.True(FileHelpers.GetAskFileStateForFileExtension("jcm"));
            Assert.False(FileHelpers.GetAskFileStateForFileExtension("apm"));
        }
    }
}
