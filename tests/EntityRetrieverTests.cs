using System.Linq;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    public class EntityRetrieverTests
    {
        private readonly IEntityRetrieval retrieval = new EntityRetriever();

        public EntityRetrieverTests()
        {
            TestHost.Reset();
        }

        [Fact]
        public void GetJobsReturnsTheJobsOfTheDataFolder()
        {
            TestHost.Write("Data/SampleCo/spJCAllJobsSummary.tsv",
                "JOB|JDESC|JSTATUS|JADDR1|JADDR2|JCITY|JSTATE|JZIP|JSPHN|JFPHN|JPHN",
                "J-1|Pier rebuild|2|1 Dock Rd|Gate 3|Astoria|OR|97103|site-phone|fax-phone|job-phone",
                "J-2|Warehouse|9||||||||");

            var response = retrieval.GetJobs("pat", TestHost.Password("pat1"), TestHost.DataFolder, null);

            Assert.Empty(response.Errors);
            Assert.False(response.HashUnchanged);
            var job = response.Jobs[0];
            Assert.Equal(new[] { "J-1", "J-1", "Pier rebuild", "1 Dock Rd", "Gate 3", "Astoria", "OR", null, "97103", "site-phone", "fax-phone", "job-phone", "In progress" },
                new[] { job.UniqueIdentifier, job.Name, job.Description, job.Address1, job.Address2, job.City, job.State, job.Country, job.PostalCode, job.Phone, job.Fax, job.Mobile, job.Status });
            Assert.Equal(new[] { "J-1", "J-2" }, response.Jobs.Select(j => j.UniqueIdentifier));
            Assert.Equal("", response.Jobs[1].Status);
        }
    }
}
