/*
 * Exercises the static Utility helpers against the sample host that TestHost lays out. xUnit
 * builds a new instance for each test, so the constructor resets the install before each one and
 * no test sees files or a session left by another. The tests cover installed applications, report
 * lookup, identifiers, numeric ranges, exception text, sign-in and table output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    public class UtilityTests
    {
        public UtilityTests()
        {
            TestHost.Reset();
        }

        [Fact]
        public void InstalledApplicationsAreTheEisEnabledOnesAndAddressBook()
        {
            Assert.Equal(new[] { "AB:Address Book", "AP:Accounts Payable", "JC:Job Cost" },
                Utility.GetInstalledApplicationsList().Select(app => app.Key + ":" + app.Value));
            Assert.Equal("Job Cost", Utility.GetAppName("JC"));
            // Codes absent from the list above, such as PR and ZZ here, give an empty string.
            Assert.Equal("", Utility.GetAppName("PR"));
            Assert.Equal("", Utility.GetAppName("ZZ"));
        }

        [Fact]
        public void ReportsAreLabelledAndFoundByTheirType()
        {
            Assert.Equal(new[] { "Job Summary:Crystal", "Cost Detail:Timberline", "Legacy Export:Unknown", "Job Labels:Special" },
                Utility.GetReportBasicInfosForApp("JC").Select(report => report.Title + ":" + report.TypeDesc));
            Assert.Equal(new[] { "Vendor List:Special", "Open Invoices:Crystal", "Check Register:Timberline" },
                Utility.GetReportBasicInfosForApp("AP").Select(report => report.Title + ":" + report.TypeDesc));
            // Title lookup ignores case, as "job SUMMARY" finds Job Summary. A report labelled
            // Unknown gives UndefinedType, and so does an AP title looked up under JC.
            Assert.Equal(ReportTypeEnum.Crystal, Utility.GetReportType("JC", "job SUMMARY"));
            Assert.Equal(ReportTypeEnum.UndefinedType, Utility.GetReportType("JC", "Legacy Export"));
            Assert.Equal(ReportTypeEnum.UndefinedType, Utility.GetReportType("JC", "Vendor List"));
        }

        [Fact]
        public void AUniqueIdentifierParsesBackAndMalformedTextGivesEmptyValues()
        {
            // The title holds quotes, angle brackets and an ampersand, which must come back
            // unchanged.
            string identifier = Utility.BuildUniqueIdentifier("JC", "Cost \"<Detail>\" & more");
            Utility.ParseReportIdentifier(identifier, out string application, out string report);
            // Unparseable text sets both outputs to empty strings without throwing.
            Utility.ParseReportIdentifier("<UniqueID", out string noApplication, out string noReport);

            Assert.Equal(new[] { "JC", "Cost \"<Detail>\" & more" }, new[] { application, report });
            Assert.Equal(new[] { "", "" }, new[] { noApplication, noReport });
        }

        [Fact]
        public void ValueRangesFollowDigitsSignAndZero()
        {
            // Five digits with two after the point leave three before it, so the largest value is
            // 999.99.
            Assert.Equal(999.99m, Utility.CalculateMaxValue(5, 2));
            Assert.Equal(-999.99m, Utility.CalculateMinValue(5, 2, true, true));
            // With the third argument false the minimum is not negative; the fourth then picks
            // between 0 and the smallest step, 0.01.
            Assert.Equal(0m, Utility.CalculateMinValue(5, 2, false, false));
            Assert.Equal(0.01m, Utility.CalculateMinValue(5, 2, false, true));
        }

        [Fact]
        public void ExceptionTextPutsTheFriendlyTextInErrorsAndTheDetailsInTraces()
        {
            var plain = new InvalidOperationException("Disk full", new Exception("inner cause"));
            var connection = new Exception("Failed to open the connection to the database. Server gone.");
            var retrieve = new Exception("Failed to get the desired data requested. Row 7.");
            var errors = new List<ErrorInformation>();
            var traces = new List<string>();
            var tracesOnly = new List<string>();

            Utility.FormatExceptionText(plain, "while testing: ", ref errors, ref traces);
            Utility.FormatExceptionText(connection, null, ref errors);
            Utility.FormatExceptionText(retrieve, null, ref errors);
            Utility.FormatExceptionText(plain, "x: ", ref tracesOnly);

            // A plain message is kept whole, the connection message is cut after its first
            // sentence, and the retrieval message becomes fixed text with a {0} placeholder.
            Assert.Equal(new[] { "Disk full", "Failed to open the connection to the database.", "Failed to get the desired data requested. Item was not accessible: {0}" },
                errors.Select(error => error.FriendlyMessage));
            Assert.Equal("while testing: " + plain, errors[0].TechnicalDescription);
            // Traces hold the outer message, the inner one, then two null entries; the trace-only
            // overload puts the prefixed full text first.
            Assert.Equal(new[] { "Disk full", "inner cause", null, null }, traces);
            Assert.Equal(new[] { "x: " + plain, "Disk full", "inner cause", null, null }, tracesOnly);
        }

        [Fact]
        public void InitializeUserSignsInAnActiveUserOnAnExistingFolder()
        {
            // Sign-in needs the right password, a user the sample data accepts and an existing
            // folder; each false case breaks one of these.
            Assert.True(Utility.InitializeUser(TestHost.DataFolder, "pat", TestHost.Password("pat1")));
            Assert.False(Utility.InitializeUser(TestHost.DataFolder, "pat", TestHost.Password("wrong")));
            Assert.False(Utility.InitializeUser(TestHost.DataFolder, "dana", TestHost.Password("dana1")));
            Assert.False(Utility.InitializeUser("/no/such/folder", "pat", TestHost.Password("pat1")));
        }

        [Fact]
        public void ATableIsWrittenAsXml()
        {
            var table = new DataTable("Jobs");
            table.Columns.Add("JOB");
            table.Rows.Add("100 & co");

            // Windows line breaks are turned into \n so the comparison holds on any platform.
            Assert.Equal("<DocumentElement>\n  <Jobs>\n    <JOB>100 &amp; co</JOB>\n  </Jobs>\n</DocumentElement>",
                Utility.ToStringAsXml(table).Replace("\r\n", "\n"));
        }
    }
}
