/*
 * Drives the jobs, vendors and contacts retrieval end to end against the reset host's sample data
 * folder, checking each response's records, its friendly error messages and its change hash.
 * Failures are read only through the Errors list: a bad login, a missing folder, a missing table
 * or a corrupt table each gives exactly one message and no exception. The hash tests pass a
 * previous HashValue back in and expect HashUnchanged until a value in a read table changes.
 */
using System.Linq;
using Sage.AOF;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    public class EntityRetrieverTests
    {
        /// <summary>
        /// The retriever is used only through its interface; xUnit makes a new test instance, and
        /// so a new retriever and a reset host, for each test.
        /// </summary>
        private readonly IEntityRetrieval retrieval = new EntityRetriever();

        public EntityRetrieverTests()
        {
            TestHost.Reset();
        }

        /// <summary>
        /// The defaults are a user with access and the sample folder; any kind other than jobs or
        /// vendors asks for contacts.
        /// </summary>
        private EntityResponse Get(string kind, string user = "pat", string password = "pat1", string folder = null, string hash = null)
        {
            folder = folder ?? TestHost.DataFolder;
            switch (kind)
            {
                case "jobs": return retrieval.GetJobs(user, TestHost.Password(password), folder, hash);
                case "vendors": return retrieval.GetVendors(user, TestHost.Password(password), folder, hash);
                default: return retrieval.GetContacts(user, TestHost.Password(password), folder, hash);
            }
        }

        private static string[] Messages(EntityResponse response)
        {
            return response.Errors.Select(error => error.FriendlyMessage).ToArray();
        }

        [Fact]
        public void GetJobsReturnsTheJobsOfTheDataFolder()
        {
            // The second row has status 9 and empty address fields, so an unknown status can be
            // checked, along with the file order of the rows.
            TestHost.Write("Data/SampleCo/spJCAllJobsSummary.tsv",
                "JOB|JDESC|JSTATUS|JADDR1|JADDR2|JCITY|JSTATE|JZIP|JSPHN|JFPHN|JPHN",
                "J-1|Pier rebuild|2|1 Dock Rd|Gate 3|Astoria|OR|97103|site-phone|fax-phone|job-phone",
                "J-2|Warehouse|9||||||||");

            var response = retrieval.GetJobs("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            Assert.Empty(response.Errors);
            // With a null hash passed in, the response does not report the data as unchanged.
            Assert.False(response.HashUnchanged);
            var job = response.Jobs[0];
            // Name repeats the job id, and Country stays null because the table has no country
            // column. The site, fax and job phones become Phone, Fax and Mobile, and status code 2
            // reads In progress.
            Assert.Equal(new[] { "J-1", "J-1", "Pier rebuild", "1 Dock Rd", "Gate 3", "Astoria", "OR", null, "97103", "site-phone", "fax-phone", "job-phone", "In progress" },
                new[] { job.UniqueIdentifier, job.Name, job.Description, job.Address1, job.Address2, job.City, job.State, job.Country, job.PostalCode, job.Phone, job.Fax, job.Mobile, job.Status });
            Assert.Equal(new[] { "J-1", "J-2" }, response.Jobs.Select(j => j.UniqueIdentifier));
            Assert.Equal("", response.Jobs[1].Status);
        }

        [Fact]
        public void AnAssemblyMissingFromTheSharedFolderStaysUnresolved()
        {
            // A retrieval runs first, so the type lookup happens in the state the retriever
            // leaves; Type.GetType without throwOnError must then give null for an assembly that
            // cannot be found.
            Get("jobs");

            Assert.Null(System.Type.GetType("Missing.Type, Missing.Assembly"));
        }

        [Fact]
        public void GetVendorsReturnsTheVendorsOfTheDataFolder()
        {
            var response = retrieval.GetVendors("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            Assert.Empty(response.Errors);
            var vendor = response.Vendors[0];
            // The vendor id fills both UniqueIdentifier and Name, the vendor name fills
            // Description, and the contact company id fills ParentCompany.
            Assert.Equal(new[] { "ACME", "C1", "ACME", "Acme Concrete", "Subcontractor", "1 Mill Way", "Unit B", "Portland", "OR", "97202", "503-555-1000", "503-555-1001" },
                new[] { vendor.UniqueIdentifier, vendor.ParentCompany, vendor.Name, vendor.Description, vendor.BusinessType, vendor.Address1, vendor.Address2, vendor.City, vendor.State, vendor.PostalCode, vendor.Phone, vendor.Fax });
            Assert.Equal(new[] { "ACME", "BOLT", "TAXOR" }, response.Vendors.Select(v => v.UniqueIdentifier));
        }

        [Fact]
        public void GetContactsReturnsThePersonsAndCompaniesOfTheDataFolder()
        {
            var response = retrieval.GetContacts("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            Assert.Empty(response.Errors);
            var person = response.Persons[0];
            // An empty pager comes back as an empty string rather than null, unlike the job
            // Country, which has no column at all.
            Assert.Equal(new[] { "P1", "C1", "Ana Ortiz", "Estimator", "503-555-1010", "12", "503-555-1001", "503-555-1011", "", "ana@acme.example", "acme.example", "Active" },
                new[] { person.UniqueIdentifier, person.ParentCompany, person.Name, person.Description, person.Phone, person.Extension, person.Fax, person.Mobile, person.Pager, person.Email, person.WebAddress, person.Status });
            var company = response.Companies[0];
            Assert.Equal(new[] { "C1", "Acme Concrete", "West", "Portland", "1 Mill Way", "Unit B", "Portland", "OR", "USA", "97202", "503-555-1000", "503-555-1001", "info@acme.example", "acme.example", "Active" },
                new[] { company.UniqueIdentifier, company.Name, company.Region, company.Location, company.Address1, company.Address2, company.City, company.State, company.Country, company.PostalCode, company.Phone, company.Fax, company.Email, company.WebAddress, company.Status });
            // Trades and enterprise types are arrays built per company, and both follow a fixed
            // order.
            Assert.Equal(new[] { "Concrete", "Masonry" }, company.Trades);
            Assert.Equal(new[] { "MBE", "SBE" }, company.BusinessEnterpriseTypes);
            Assert.Equal(2, response.Persons.Length);
            Assert.Equal(2, response.Companies.Length);
        }

        /// <summary>
        /// Empty, null and nonexistent paths all give the same message. The WorkingSet check shows
        /// that no session was stored for the thread group.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData(null)]
        [InlineData("/no/such/folder")]
        public void AMissingDataFolderGivesThePathErrorWithoutConnecting(string folder)
        {
            var response = retrieval.GetJobs("pat", TestHost.Password("pat1"), folder, null);

            Assert.Equal(new[] { "Path does not exist for selected company." }, Messages(response));
            Assert.Null(response.Jobs);
            Assert.False(new WorkingSet().Contains(Constants.Session, WorkingSetScope.ThreadGroup));
        }

        /// <summary>
        /// Each case gives exactly one message. An empty user or a wrong password gives the generic
        /// one, and a disabled, expired or locked account gives its own text. A valid login whose
        /// roles do not open the folder gives the access message.
        /// </summary>
        [Theory]
        [InlineData("", "pat1", "Your password and/or username is incorrect.")]
        [InlineData("pat", "wrong", "Your password and/or username is incorrect.")]
        [InlineData("dana", "dana1", "Your account has been disabled, please see your administrator for assistance.")]
        [InlineData("eve", "eve1", "Your password and must be changed, please see your administrator for assistance.")]
        [InlineData("lee", "lee1", "Your account has been locked, please see your administrator for assistance.")]
        [InlineData("norole", "norole1", "Your login information does not provide access to the data folder.")]
        public void ALoginThatFailsOrMayNotOpenTheFolderGivesItsMessage(string user, string password, string message)
        {
            Assert.Equal(new[] { message }, Messages(Get("jobs", user, password)));
        }

        [Fact]
        public void AnApplicationAdministratorOpensTheFolderWithoutARole()
        {
            // The administrator has no role, yet reads all three sample jobs.
            var response = retrieval.GetJobs("admin", TestHost.Password("admin1"), TestHost.DataFolder, null);

            Assert.Empty(response.Errors);
            Assert.Equal(3, response.Jobs.Length);
        }

        [Theory]
        [InlineData("jobs", "spJCAllJobsSummary", "Riverside Clinic")]
        [InlineData("vendors", "spAPAllVendorsSummary", "Acme Concrete")]
        [InlineData("contacts", "spABAllPersonsSummary", "Ana Ortiz")]
        [InlineData("contacts", "spGetAllTrades", "Masonry")]
        public void TheHashIsUnchangedUntilAValueChanges(string kind, string table, string value)
        {
            // first produces the hash, and again passes it back with no change made. changed
            // passes the same old hash after one value in the named table gets an s appended; for
            // contacts this includes the trades table.
            var first = Get(kind);
            var again = Get(kind, hash: first.HashValue);
            string path = System.IO.Path.Combine(TestHost.DataFolder, table + ".tsv");
            // Replace changes every occurrence of the value in that table's file, so at least one
            // field is different afterwards.
            System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace(value, value + "s"));
            var changed = Get(kind, hash: first.HashValue);

            Assert.True(again.HashUnchanged);
            Assert.Equal(first.HashValue, again.HashValue);
            Assert.Empty(changed.Errors);
            Assert.False(changed.HashUnchanged);
            Assert.NotEqual(first.HashValue, changed.HashValue);
        }

        [Theory]
        [InlineData("jobs", "spJCAllJobsSummary")]
        [InlineData("vendors", "spAPAllVendorsSummary")]
        [InlineData("contacts", "spABAllPersonsSummary")]
        [InlineData("contacts", "spGetAllStreetAddresses")]
        public void AMissingOrCorruptTableGivesItsMessage(string kind, string table)
        {
            string path = System.IO.Path.Combine(TestHost.DataFolder, table + ".tsv");
            // A row of 30 tab-separated x fields is appended to corrupt the table, and it must
            // give File is empty. Deleting the file must then give File not found, each as the
            // only error, and this holds for the addresses table as well as for the main ones.
            System.IO.File.AppendAllText(path, string.Join("\t", Enumerable.Repeat("x", 30)) + "\n");
            var corrupt = Get(kind);
            System.IO.File.Delete(path);
            var missing = Get(kind);

            Assert.Equal(new[] { "File is empty." }, Messages(corrupt));
            Assert.Equal(new[] { "File not found." }, Messages(missing));
        }

        [Fact]
        public void WithoutAccountsPayableThereAreNoVendorsAndNoError()
        {
            // Applications.tsv is rewritten to list only Job Cost, so vendors come back as an
            // empty array and no error is reported.
            TestHost.Write("Shared/Applications.tsv", "Abbreviation|DisplayName|EISEnabled", "JC|Job Cost|True");

            var response = retrieval.GetVendors("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            Assert.Empty(response.Errors);
            Assert.Empty(response.Vendors);
        }

        [Fact]
        public void VendorTypeCodesGoThroughTheTerminology()
        {
            // The token keys keep their brackets, because the terminology replaces whole [token]
            // matches, brackets included.
            TestHost.Write("Shared/Descriptions.tsv", "Token|Text", "[50I]|Sub", "[51I]|Supplier", "[52I]|Service", "[500I]|Staff", "[200I]|Tax", "[6I]|office");
            // Each generated row, for example V1|||1, sets only the vendor id and VTYPE and leaves
            // the company id and name empty.
            TestHost.Write("Data/SampleCo/spAPAllVendorsSummary.tsv",
                new[] { "VENDOR|VCOMPID|VNAME|VTYPE|VADDR1|VADDR2|VCITY|VSTATE|VZIP|VPHONE|VFAX" }
                    .Concat(new[] { "1", "2", "3", "4", "5", "6", "7", "x" }.Select(type => "V" + type + "|||" + type)).ToArray());

            var response = retrieval.GetVendors("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            // Codes 1, 2, 3 and 5 show the texts of [50I], [51I], [52I] and [500I]. Code 6 reads
            // Tax office, the [200I] and [6I] texts joined by a space. Code 4 gives Summary, which
            // no token here supplies, and code 7 and the non-number x give an empty string.
            Assert.Equal(new[] { "Sub", "Supplier", "Service", "Summary", "Staff", "Tax office", "", "" },
                response.Vendors.Select(vendor => vendor.BusinessType));
        }

        [Fact]
        public void ContactsTakeStatusEnterpriseTypesTradesAndOneAddress()
        {
            // PINACTV is True, false and maybe: the first reads Inactive, the second Active, and
            // text that is not a boolean leaves Status empty.
            TestHost.Write("Data/SampleCo/spABAllPersonsSummary.tsv",
                "PCTID|PCCTID|PNAME|PJOBTTL|PINACTV|PBUSPH|PBUSEXT|PBUSFAX|PMOBPH|PPAGER|PEMAIL|PWEB",
                "P1||||True", "P2||||false", "P3||||maybe");
            // The rows cover a company with all five enterprise flags set, flags mixing x, both
            // cases of true and false, and empty, an id containing an apostrophe, and C3 with no
            // other columns.
            TestHost.Write("Data/SampleCo/spABAllCompaniesSummary.tsv",
                "CCTID|CNAME|CINACTV|CTYPE|CMBE|CWBE|CSBE|CDBE|CVBE|CREGION|CLOC|CPRIPHN|CPRIFAX|CEMAIL|CWEB",
                "C1|||Sub|True|True|True|True|True", "O'Neil||TRUE||x|False|false|true|", "C3");
            // The trades rows are not grouped by company, so the assert below shows each company
            // collecting its own trades in file order.
            TestHost.Write("Data/SampleCo/spGetAllTrades.tsv", "TCCTID|TTRADE", "O'Neil|Paint", "C1|Steel", "O'Neil|Glass");
            // C1 has one address row, the id with the apostrophe has two, and C3 has none.
            TestHost.Write("Data/SampleCo/spGetAllStreetAddresses.tsv",
                "ACTID|AADD1|AADD2|AADD3|AADD4|ACITY|ASTATE|APSTLCD|ACNTRY",
                "C1|a1|a2|a3|a4|city|st|zip|country", "O'Neil|b1", "O'Neil|b2");

            var response = retrieval.GetContacts("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            Assert.Equal(new[] { "Inactive", "Active", "" }, response.Persons.Select(person => person.Status));
            var companies = response.Companies;
            // An empty CINACTV gives an empty Status, capitalised TRUE reads Inactive, and C3 with
            // no column values gives an empty Status too.
            Assert.Equal(new[] { "", "Inactive", "" }, companies.Select(company => company.Status));
            Assert.Equal(new[] { "MBE", "WBE", "SBE", "DBE", "VBE" }, companies[0].BusinessEnterpriseTypes);
            // Of x, False, false, true and empty, only the lowercase true counts, so flags match
            // true ignoring case and nothing else sets them. The names follow the column order
            // MBE, WBE, SBE, DBE, VBE.
            Assert.Equal(new[] { "DBE" }, companies[1].BusinessEnterpriseTypes);
            // The id with an apostrophe matches its trades like any other id, and a company with
            // no trades gets an empty array, not null.
            Assert.Equal(new[] { new[] { "Steel" }, new[] { "Paint", "Glass" }, new string[0] }, companies.Select(company => company.Trades));
            Assert.Equal(new[] { "a1", "a2", "a3", "a4", "city", "st", "zip", "country" },
                new[] { companies[0].Address1, companies[0].Address2, companies[0].Address3, companies[0].Address4, companies[0].City, companies[0].State, companies[0].PostalCode, companies[0].Country });
            // Two address rows leave the company with no address, the same as having none; the
            // single row of C1 is copied in full.
            Assert.Null(companies[1].Address1);
            Assert.Null(companies[2].Address1);
        }
    }
}
