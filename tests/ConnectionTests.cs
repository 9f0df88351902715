/*
 * Checks, against a freshly reset test host, which data folders a user's roles open, and that a
 * connection with no data folder still signs the user in.
 */
using System.IO;
using System.Linq;
using Sage.Data.CRE;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Reset runs before every test here.
        /// </summary>
        public ConnectionTests()
        {
            TestHost.Reset();
        }

        [Fact]
        public void TheDataFolderListHoldsExactlyTheFoldersTheUsersRolesOpen()
        {
            // Folder 2 exists on disk, so the only reason for leaving it out is that the test user
            // has no role that opens it.
            Directory.CreateDirectory(Path.Combine(TestHost.Root, "Data", "Other"));
            TestHost.Write("Shared/Companies.tsv", "Company|DataFolderId|DataFolderPath",
                "Sample Builders|1|tsPath://Data/SampleCo", "Other Builders|2|tsPath://Data/Other");
            // Besides the valid Estimator row, Estimator also gets a non-numeric id, an id no
            // company has and a repeat of 1; the assert below expects all three to add nothing.
            TestHost.Write("Shared/RoleActivities.tsv", "Role|DataFolderId",
                "Estimator|1", "Clerk|2", "Estimator|x", "Estimator|7", "Estimator|1");
            TestHost.Write("Shared/UserRoles.tsv", "User|Role", "pat|Estimator", "kim|Clerk");

            Connection[] patFolders = new DataFolderListProvider("pat", TestHost.Password("pat1"), false).GetDataFolderList();
            Connection[] noFolders = new DataFolderListProvider("norole", TestHost.Password("norole1"), false).GetDataFolderList();

            // The expected entry carries the folder upper-cased and ending in a separator, as both
            // its second and third values.
            string folder = (TestHost.DataFolder + Path.DirectorySeparatorChar).ToUpper();
            Assert.Equal(new[] { new Connection("1", folder, folder) }, patFolders);
            Assert.Empty(noFolders);
        }

        [Fact]
        public void ACoreConnectionLogsInWithoutOpeningAFolder()
        {
            // A null data folder gives a core-only connection: the session still records the user
            // but holds no company folder connection.
            using (var provider = new DataConnectionProvider("admin", TestHost.Password("admin1"), null))
            {
                provider.EstablishConnection();

                CRESession session = CRESessionFactory.GetCRESession();
                Assert.Equal("admin", session.UserName);
                Assert.Null(session.CompanyDataFolderConnection);
            }
        }
    }
}
