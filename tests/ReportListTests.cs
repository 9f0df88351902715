/*
 * Checks how a report list becomes XML. The first test nests a file type, data file and parameters
 * in one item and serializes the list. It then empties or edits every source object and expects
 * the same text again. The second test checks the root of an empty list.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Sage.MINOVIO.ReportAccessor;
using Xunit;

namespace ReportAccessor.Tests
{
    public class ReportListTests
    {
        [Fact]
        public void AReportListGivesTheWholeNestedXmlOfCopiesItKeeps()
        {
            var fileType = new FileTypeElement("Job cost master", "jcm", 1, 1, "/data", new List<string> { "Master", "Current" });
            var fileTypes = new List<FileTypeElement> { fileType };
            var dataFile = new DataFileElement("Jobs", 0, 2, fileTypes);
            // The four-argument parameter is written with IsRequired="true" and a ParamLabel; the
            // five-argument one gets the given IsRequired and an IsReportDate attribute and no
            // label.
            var parameters = new List<ReportParameterElement>
            {
                new ReportParameterElement("P1", "Job", "String", "Job number"),
                new ReportParameterElement("P2", false, "AsOf", "Date", true)
            };
            var dataFiles = new List<DataFileElement> { dataFile };
            var item = new ReportListItemElement("JC-1", "Job Summary", ReportTypeEnum.Crystal, parameters, dataFiles);
            var list = new ReportListElement();
            list.AddReportListItemElement(item);

            // DisableFormatting gives one unindented line, so the text can be compared with the
            // literal below.
            string xml = list.ToXML().ToString(SaveOptions.DisableFormatting);
            // From here only objects handed to the list, or reached through the item, are changed,
            // never the list itself.
            parameters.Clear();
            dataFiles.Clear();
            fileTypes.Clear();
            fileType.AddFileNameElement("Extra");
            dataFile.RecordSelector = "Changed";
            item.ReportName = "Changed";
            item.ReportParameterElements[0].ParamName = "Changed";

            Assert.Equal(
                "<ReportList Status=\"true\" Message=\"Report list was generated successfully.\"><ReportListItems>" +
                "<ReportListItem ID=\"JC-1\" ReportName=\"Job Summary\" ReportType=\"Crystal\"><ReportParameters>" +
                "<ReportParameter ID=\"P1\" IsRequired=\"true\" ParamName=\"Job\" ParamType=\"String\" ParamLabel=\"Job number\" />" +
                "<ReportParameter ID=\"P2\" IsRequired=\"false\" ParamName=\"AsOf\" ParamType=\"Date\" IsReportDate=\"true\" />" +
                "</ReportParameters><DataFiles><DataFile RecordSelector=\"Jobs\" MinSelected=\"0\" MaxSelected=\"2\"><FileTypes>" +
                "<FileType TypeDescriptor=\"Job cost master\" FileExtension=\"jcm\" MinSelected=\"1\" MaxSelected=\"1\" Location=\"/data\">" +
                "<FileNames><FileName Name=\"Master\" /><FileName Name=\"Current\" /></FileNames></FileType>" +
                "</FileTypes></DataFile></DataFiles></ReportListItem></ReportListItems></ReportList>",
                xml);
            // Still equal after those edits, so the list must share none of those lists or
            // elements with its callers.
            Assert.Equal(xml, list.ToXML().ToString(SaveOptions.DisableFormatting));
        }

        [Fact]
        public void AnEmptyReportListHasNoItemsElement()
        {
            // With no item added there is no ReportListItems child, only a root with the Status
            // and Message set here.
            Assert.Equal("<ReportList Status=\"false\" Message=\"failed\" />",
                new ReportListElement { StatusAsBoolean = false, Message = "failed" }.ToString());
        }
    }
}
