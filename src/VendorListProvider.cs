/*
 * Reads the current company's vendor records through the AP command provider and converts each row
 * into a Vendor for the cloud connector. GetVendors first fetches the table and then maps each row
 * via InternalContact.GetAsVendor. If either step fails, it writes an error log entry and throws
 * VendorListProviderException wrapping the original exception. When AP is not installed the table
 * is null, and the caller gets an empty array rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Logging;
using Sage.Data.AOF;
using Sage.Business.CRE;
using Sage.MINOVIO.ApplicationAccessor;
using Sage.AOF;

namespace Sage.MINOVIO.ReportAccessor
{
    public static class VendorListProvider
    {
        public static Vendor[] GetVendors()
        {
            List<Vendor> vendors = new List<Vendor>();

            DataTable currDT = null;

            try
            {
                //Grab datatable of the vendors in the company
                currDT = GetVendorsDataTable();
            }
            catch (Exception ex)
            {
                FormattingService formatting = new FormattingService();

                // The log entry always records the generic ErrorRetrievingVendors text. Only the
                // exception thrown afterwards carries the more specific message chosen below.
                LogEntry le = new LogEntry();

                le.LogType = LogType.Error;
                le.Severity = LogSeverity.Error;
                le.Task = formatting.ReplaceDescriptions(string.Format(StringResource.GetVendorRecords));

                string message = formatting.ReplaceDescriptions(string.Format(StringResource.ErrorRetrievingVendors));

                le.Message = message;
                le.Details = ex.ToString();

                le.Create();

                // These are exact, case-sensitive comparisons of the whole message: "File in use"
                // matches, but "File in use by another user" falls through and keeps the generic
                // text.
                if (ex.Message.Equals("File in use"))
                {
                    message = string.Format(StringResource.ErrorAPMInUse);
                }
                else if (ex.Message.Equals("Corrupt data"))
                {
                    message = string.Format(StringResource.ErrorAPMCorrupt);
                }
                else if (ex.Message.Contains("The table") && ex.Message.Contains("is not available in this Sage CRE data provider connection"))
                {
                    message = string.Format(StringResource.ErrorAPMNotFound);
                }
                throw new VendorListProviderException(message, ex);
            }

            // GetVendorsDataTable returns null when AP is not installed. Skipping this block in
            // that case leaves the list empty.
            if (currDT != null && currDT.Rows != null)
            {
                //Iterate through each row and add the vendor information to the vendor collection
                string currRecord = string.Empty;

                try
                {
                    foreach (DataRow vendor in currDT.Rows)
                    {
                        // Reset for each row so that an error message names the row that was being
                        // read, not the previous one.
                        currRecord = string.Empty;

                        // Taken from VENDOR before any other column is read, so a failure in any
                        // later column still reports this vendor. A DBNull value converts to an
                        // empty string.
                        currRecord = vendor["VENDOR"].ToString();//used for error message

                        // The numeric VTYPE code becomes a display text through GetVendorType;
                        // codes it does not recognize give an empty string.
                        InternalContact current = new InternalContact
                        {
                            UniqueIdentifier = currRecord,
                            ParentCompany = vendor["VCOMPID"].ToString(),
                            Name = vendor["VENDOR"].ToString(),
                            Description = vendor["VNAME"].ToString(),
                            BusinessType = GetVendorType(vendor["VTYPE"].ToString()),
                            Address1 = vendor["VADDR1"].ToString(),
                            Address2 = vendor["VADDR2"].ToString(),
                            City = vendor["VCITY"].ToString(),
                            State = vendor["VSTATE"].ToString(),
                            PostalCode = vendor["VZIP"].ToString(),
                            Phone = vendor["VPHONE"].ToString(),
                            Fax = vendor["VFAX"].ToString()
                        };
                        vendors.Add(current.GetAsVendor());
                    }
                }
                catch (Exception ex)
                {
                    FormattingService formatting = new FormattingService();

                    LogEntry le = new LogEntry();

                    le.LogType = LogType.Error;
                    le.Severity = LogSeverity.Error;
                    le.Task = formatting.ReplaceDescriptions(string.Format(StringResource.GetVendorRecords));

                    string message = formatting.ReplaceDescriptions(string.Format(StringResource.ErrorReadingVendorData));
                    // If the failing row had a vendor ID, it is appended directly to the message,
                    // so for a vendor "V100" the message ends with "V100".
                    if (!String.IsNullOrEmpty(currRecord)) message += currRecord;

                    le.Message = message;
                    le.Details = ex.ToString();

                    le.Create();

                    // Any row failure stops the whole read. No partial array is returned.
                    throw new VendorListProviderException(message, ex);
                }
            }

            // Vendors appear in the order of the rows returned by the stored command.
            return vendors.ToArray();

        }

        /// <summary>
        /// Returns null unless AP is installed. The working set is disposed whether or not
        /// GetDataTable returns normally.
        /// </summary>
        private static DataTable GetVendorsDataTable()
        {
            DataTable vendorDetails = null;

            // Check if AP is installed (if not --> return null)
            if (ApplicationAccessor.ApplicationAccessor.IsApplicationInstalled(@"AP"))
            {
                // Initialize our DataAccessor pointing to the company data folder
                var da = new DataAccessor(Sage.Data.CRE.CRESessionFactory.GetCRESession().CompanyDataFolderConnection);

                // Intialize our CommandProvider  
                var cp = new Sage.MINOVIO.ReportAccessor.Data.APCommandProvider();
                // The working set is handed to GetDataTable and disposed in the finally block,
                // whether the command succeeds or throws.
                var workingSet = new WorkingSet();
                try
                {
                    // Runs the stored command spAPAllVendorsSummary against the company data
                    // folder connection of the current CRE session.
                    vendorDetails = da.GetDataTable(cp.Command("spAPAllVendorsSummary"), workingSet);
                }
                finally
                {
                    workingSet.Dispose();
                }
            }

            return vendorDetails;
        }

        /// <summary>
        /// Codes 1, 2, 3, 5 and 6 pass bracketed tokens through
        /// FormattingService.ReplaceDescriptions, and code 4 returns the literal text "Summary".
        /// Any other number, or text that does not parse as an integer such as "" or "abc", returns
        /// an empty string.
        /// </summary>
        private static string GetVendorType(string venType)
        {
            FormattingService format = new FormattingService();

            string retVal = string.Empty;
            int type;

            if (int.TryParse(venType, out type))
            {
                switch (type)
                {
                    case 1:
                        retVal = format.ReplaceDescriptions(@"[50I]");
                        break;
                    case 2:
                        retVal = format.ReplaceDescriptions(@"[51I]");
                        break;
                    case 3:
                        retVal = format.ReplaceDescriptions(@"[52I]");
                        break;
                    case 4:
                        retVal = @"Summary";
                        break;
                    case 5:
                        retVal = format.ReplaceDescriptions(@"[500I]");
                        break;
                    case 6:
                        retVal = format.ReplaceDescriptions(@"[200I] [6I]");
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Derives from ApplicationException and includes the protected serialization constructor,
        /// so instances can be deserialized.
        /// </summary>
        [Serializable()]
        public class VendorListProviderException : System.ApplicationException
        {
            public VendorListProviderException() { }
            public VendorListProviderException(string message) : base(message) { }
            public VendorListProviderException(string message, System.Exception innerEx) : base(message, innerEx) { }

            protected VendorListProviderException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }

    }
}
