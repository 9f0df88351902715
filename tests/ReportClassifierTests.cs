/*
 * Checks how ReportClassifierForCrystal reads a report definition's tables to decide whether it
 * supports job and vendor filters, builds the filter text from a table alias, and checks that each
 * table's file type has a file in the connected data folder. The definitions are written into the
 * host's Reports folder as a mode line followed by table and alias lines.
 */
using System;
using System.IO;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    public class ReportClassifierTests
    {
        public ReportClassifierTests()
        {
            TestHost.Reset();
        }

        /// <summary>
        /// Writes the lines to Reports/name under the host root and returns the full path, ready
        /// for loading.
        /// </summary>
        private static string Report(string name, params string[] lines)
        {
            TestHost.Write("Reports/" + name, lines);
            return Path.Combine(TestHost.Root, "Reports", name);
        }

        [Fact]
        public void TheSampleReportCanBeFilteredByJobAndByVendor()
        {
            // The classifier is built before the connection is established, but ValidTables is
            // called only after EstablishConnection.
            using (var connection = new DataConnectionProvider("admin", TestHost.Password("admin1"), TestHost.DataFolder))
            using (var classifier = new ReportClassifierForCrystal(Path.Combine(TestHost.Root, "Reports", "JobsAndVendors.rpt")))
            {
                connection.EstablishConnection();

                Assert.True(classifier.ValidTables(false));
                Assert.True(classifier.SupportsJobFilter());
                Assert.True(classifier.SupportsVendorFilter());
                // Filter text has the form {Alias.Field} = "value", with Job as the field for jobs
                // and Vendor for vendors.
                Assert.Equal("{JobMaster.Job} = \"100\"", classifier.GetJobFilterText("100"));
                Assert.Equal("{VendorMaster.Vendor} = \"ACME\"", classifier.GetVendorFilterText("ACME"));
            }
        }

        [Fact]
        public void OnlyATableFromAJobOrVendorListSupportsThatFilter()
        {
            using (var classifier = new ReportClassifierForCrystal())
            {
                // Only the JCM table supports the job filter, and the next LoadReport replaces
                // these tables. The lowercase apm table still counts, so file types are matched
                // ignoring case.
                Assert.True(classifier.LoadReport(Report("jobs.rpt", "Code", "GLX_RECORD_9|Other", "JCM_RECORD_1|Job")));
                Assert.True(classifier.SupportsJobFilter());
                Assert.False(classifier.SupportsVendorFilter());

                Assert.True(classifier.LoadReport(Report("vendors.rpt", "Code", "apm_record_1|Vendor")));
                Assert.False(classifier.SupportsJobFilter());
                Assert.True(classifier.SupportsVendorFilter());
            }
        }

        [Fact]
        public void TheFilterNamesTheAliasOfTheFirstMatchingTableInTheReportsMode()
        {
            using (var classifier = new ReportClassifierForCrystal())
            {
                // In Code mode JCM_JOB is passed over and JCM_RECORD_2 is the first job table,
                // giving the alias Extra; APL_RECORD_1 gives Waiver for vendors.
                classifier.LoadReport(Report("code.rpt", "Code", "JCM_JOB|ByName", "JCM_RECORD_2|Extra", "APL_RECORD_1|Waiver"));
                Assert.Equal("{Extra.Job} = \"J7\"", classifier.GetJobFilterText("J7"));
                Assert.Equal("{Waiver.Vendor} = \"V7\"", classifier.GetVendorFilterText("V7"));

                // In Description mode the choice flips: JCM_RECORD_1 is passed over, and
                // APL_LIEN_WAIVER, listed before JCM_JOB, supplies Waiver for both filters.
                classifier.LoadReport(Report("description.rpt", "Description", "JCM_RECORD_1|ByCode", "APL_LIEN_WAIVER|Waiver", "JCM_JOB|Job"));
                Assert.Equal("{Waiver.Job} = \"J7\"", classifier.GetJobFilterText("J7"));
                Assert.Equal("{Waiver.Vendor} = \"V7\"", classifier.GetVendorFilterText("V7"));
            }
        }

        [Theory]
        [InlineData("missing.rpt")]
        [InlineData("nomode.rpt")]
        public void AReportThatDoesNotLoadSupportsNoFilter(string name)
        {
            // nomode.rpt starts with a mode that is neither Code nor Description, and missing.rpt
            // is never written. Both must leave the classifier with no filter support and empty
            // filter text.
            Report("nomode.rpt", "Landscape", "JCM_RECORD_1|Job");
            using (var classifier = new ReportClassifierForCrystal(Path.Combine(TestHost.Root, "Reports", name)))
            {
                Assert.False(classifier.SupportsJobFilter());
                Assert.False(classifier.SupportsVendorFilter());
                Assert.Equal("", classifier.GetJobFilterText("100"));
                Assert.Equal("", classifier.GetVendorFilterText("ACME"));
            }
        }

        [Fact]
        public void TablesAreInvalidWhenTheirFileTypeHasNoFileInTheDataFolder()
        {
            // ARM_RECORD_5 names a file type with no file in the data folder, which makes
            // validation fail.
            string report = Report("receivables.rpt", "Code", "JCM_RECORD_1|Job", "ARM_RECORD_5|Mail");
            using (var connection = new DataConnectionProvider("admin", TestHost.Password("admin1"), TestHost.DataFolder))
            using (var classifier = new ReportClassifierForCrystal(report))
            {
                connection.EstablishConnection();

                // Given false, ValidTables reports the failure as its result; given true, it
                // throws an exception whose message names ARM.
                Assert.False(classifier.ValidTables(false));
                var error = Assert.Throws<Exception>(() => classifier.ValidTables(true));
                Assert.Contains("ARM", error.Message);
            }
        }
    }
}
