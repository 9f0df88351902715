/*
 * Reads person and company contacts through named stored-procedure commands and maps each row into
 * a person or company contract for the caller. GetContacts builds one data accessor and one
 * command provider and hands both to the person reader and then the company reader, so a failure
 * while reading persons stops the company read. The company reader loads three tables under one
 * working set and attaches matching trade rows and a single address row to each company by its id.
 * Every failure goes through LogExceptionAndThrow, which logs it and throws a wrapped exception
 * with a user-facing message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Security;
using System.Security.Permissions;
using System.IO;

using Sage.AOF;
using Sage.Data.CRE;
using Sage.Data.AOF;
using Sage.Data.AOF.Common;

using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;

using Sage.MINOVIO.ReportAccessor.Data;


namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Holds no state: each call builds its own accessor, command provider and working sets, so
    /// nothing carries over between calls.
    /// </summary>
    public static class ContactListProvider
    {
        /// <summary>
        /// The only exception type LogExceptionAndThrow raises; the message holds user-facing text
        /// and the inner exception keeps the original failure.
        /// </summary>
        [Serializable()]
        public class ContactListProviderException : System.ApplicationException
        {

            public ContactListProviderException()
                : base() { }
            public ContactListProviderException(string message)
                : base(message) { }
            public ContactListProviderException(string message, System.Exception innerEx)
                : base(message, innerEx) { }
            /// <summary>
            /// Standard serialization constructor, which lets instances be rebuilt from serialized
            /// data as the Serializable attribute allows.
            /// </summary>
            protected ContactListProviderException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }

        /// <summary>
        /// GetContacts
        /// </summary>
        /// <param name="personContacts"></param>
        /// <param name="companyContacts"></param>
        public static void GetContacts(ref PersonContact[] personContacts, ref CompanyContact[] companyContacts)
        {
            // 1. Get list of person contacts
            // 2. Get list of company contacts
            DataAccessor accessor = null;
            // Both start as null so they are definitely assigned after the try; the catch never
            // falls through because LogExceptionAndThrow always throws.
            ABCommandProvider dbCommands = null;
            try
            {
                // Any failure getting the session, its connection or the command provider is
                // logged with the location "in initialization".
                accessor = new Sage.Data.AOF.DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);
                dbCommands = new ABCommandProvider();
            }
            catch (System.Exception exception)
            {
                LogExceptionAndThrow(exception, "in initialization");
            }
            // Persons are read before companies; both ref arrays are replaced outright, and if
            // either read throws, the arrays not yet assigned keep whatever the caller passed in.
            personContacts = GetPersonContacts(accessor, dbCommands).ToArray();
            companyContacts = GetCompanyContacts(accessor, dbCommands).ToArray();
        }

        /// <summary>
        /// Runs the person summary command and maps each row through InternalContact to a person
        /// contract; a null table or null rows give an empty list, and any failure is logged and
        /// rethrown, so a partial list is never returned.
        /// </summary>
        private static List<PersonContact> GetPersonContacts(Sage.Data.AOF.DataAccessor accessor, ABCommandProvider commander)
        {
            List<PersonContact> contacts = new List<PersonContact>();

            DataTable table = null;
            WorkingSet workingSet = null;
            try
            {
                // The inner try separates query failures from row-mapping failures so the log
                // names the right step, while the outer try/finally disposes the working set in
                // both cases.
                try
                {
                    workingSet = new WorkingSet();
                    table = accessor.GetDataTable(commander.Command("spABAllPersonsSummary"), workingSet);
                }
                catch(System.Exception exception)
                {   
                    LogExceptionAndThrow(exception, "retrieving person contacts");
                }

                if (table != null && table.Rows != null)
                {
                    // Declared outside the loop so the catch can report the id of the row being
                    // read when the failure happened.
                    string pctid = string.Empty;
                    try
                    {
                        foreach (DataRow dataRow in table.Rows)
                        {
                            // Reset before reading so a failure on the id column itself is not
                            // reported under the previous row's id.
                            pctid = string.Empty;
                            pctid = dataRow["PCTID"].ToString();
                            // DBNull columns become empty strings through ToString, while a column
                            // missing from the table throws and aborts the whole read.
                            InternalContact contact = new InternalContact
                            {
                                UniqueIdentifier = pctid,
                                ParentCompany = dataRow["PCCTID"].ToString(),
                                Name = dataRow["PNAME"].ToString(),
                                Description = dataRow["PJOBTTL"].ToString(),
                                Status = GetStatusValue(dataRow["PINACTV"].ToString()),
                                Phone = dataRow["PBUSPH"].ToString(),
                                Extension = dataRow["PBUSEXT"].ToString(),
                                Fax = dataRow["PBUSFAX"].ToString(),
                                Mobile = dataRow["PMOBPH"].ToString(),
                                Pager = dataRow["PPAGER"].ToString(),
                                Email = dataRow["PEMAIL"].ToString(),
                                WebAddress = dataRow["PWEB"].ToString()
                            };
                            contacts.Add(contact.GetAsPerson());
                        }
                    }
                    catch (System.Exception exception)
                    {
                        // Builds the location suffix: a failure on row id 42 gives "...Person
                        // Contact 42.", and when no id was read the text ends with a bare period.
                        string extraInfo = ".";
                        if (!string.IsNullOrEmpty(pctid))
                        {
                            extraInfo = " " + pctid + ".";
                        }

                        LogExceptionAndThrow(exception, "reading data for AB Person Contact" + extraInfo);
                    }
                }
            }
            finally
            {
                // Released whether the rows were read or an exception was thrown.
                if (workingSet != null)
                {
                    workingSet.Dispose();
                }
            }
            return contacts;
        }

        /// <summary>
        /// Loads company summaries, all trades and all street addresses, then builds each company
        /// by filtering the trade and address tables in memory by the company id; any failure is
        /// logged and rethrown, so a partial list is never returned.
        /// </summary>
        private static List<CompanyContact> GetCompanyContacts(Sage.Data.AOF.DataAccessor accessor, ABCommandProvider commander)
        {
            List<CompanyContact> contacts = new List<CompanyContact>();

            DataTable tableCompanySummary = null;
            DataTable tableTrades = null;
            DataTable tableAddresses = null;
            WorkingSet workingSet = null;
            try
            {
                try
                {

                    // All three queries share one working set, which is disposed once at the end,
                    // after every row has been read or when any step fails.
                    workingSet = new WorkingSet();
                    //  Retrieve the Company's information
                    tableCompanySummary = accessor.GetDataTable(commander.Command("spABAllCompaniesSummary"), workingSet);
                }
                catch (System.Exception exception)
                {
                    LogExceptionAndThrow(exception, "retrieving company contacts");
                }
                // Each query has its own try so the logged location names the query that failed;
                // the first failure throws and the remaining queries do not run.
                try
                {
                    tableTrades = accessor.GetDataTable(commander.Command("spGetAllTrades"), workingSet);
                }
                catch (System.Exception exception)
                {
                    LogExceptionAndThrow(exception, "retrieving Trades");
                }
                try
                {
                    tableAddresses = accessor.GetDataTable(commander.Command("spGetAllStreetAddresses"), workingSet);
                }
                catch (System.Exception exception)
                {
                    LogExceptionAndThrow(exception, "retrieving Address information");
                }

                // The trade and address tables are used inside this loop, so an exception from
                // filtering them is logged as a row-reading failure for the current company id.
                if (tableCompanySummary != null && tableCompanySummary.Rows != null)
                {

                    // Declared outside the loop so the catch can name the company whose row was
                    // being read.
                    string cctid = string.Empty;
                    try
                    {
                        foreach (DataRow dataRow in tableCompanySummary.Rows)
                        {
                            cctid = string.Empty;
                            cctid = dataRow["CCTID"].ToString();
                            // find and get the trades
                            string selectStr = "TCCTID = '" + cctid.Replace("'", "''") + "'";
                            // The filter doubles single quotes so an id like O'Neil becomes
                            // 'O''Neil' in the expression; the result holds every trade row for
                            // this company, possibly none.
                            DataRow[] rowsTrade = tableTrades.Select(selectStr);
                            InternalContact contact = new InternalContact
                            {
                                UniqueIdentifier = cctid,
                                Name = dataRow["CNAME"].ToString(),
                                Status = GetStatusValue(dataRow["CINACTV"].ToString()),
                                BusinessType = dataRow["CTYPE"].ToString(),
                                BusinessEnterpriseType = GetBusinessEnterpriseTypes(dataRow["CMBE"].ToString(),
                                                                                dataRow["CWBE"].ToString(),
                                                                                dataRow["CSBE"].ToString(),
                                                                                dataRow["CDBE"].ToString(),
                                                                                dataRow["CVBE"].ToString()),
                                Trades = GetTrades(rowsTrade),
                                Region = dataRow["CREGION"].ToString(),
                                Location = dataRow["CLOC"].ToString(),
                                Phone = dataRow["CPRIPHN"].ToString(),
                                Fax = dataRow["CPRIFAX"].ToString(),
                                Email = dataRow["CEMAIL"].ToString(),
                                WebAddress = dataRow["CWEB"].ToString()
                            };
                            // now find and get the address
                            selectStr = "ACTID = '" + cctid.Replace("'", "''") + "'";
                            // Same quoting as the trade filter, matched on the address table's id
                            // column.
                            DataRow[] rowsAddresses = tableAddresses.Select(selectStr);
                            // Address fields are filled only when exactly one address row matches;
                            // with zero or several matches they stay unset on the contact.
                            if (rowsAddresses.Length == 1)
                            {
                                contact.Address1 = rowsAddresses[0]["AADD1"].ToString();
                                contact.Address2 = rowsAddresses[0]["AADD2"].ToString();
                                contact.Address3 = rowsAddresses[0]["AADD3"].ToString();
                                contact.Address4 = rowsAddresses[0]["AADD4"].ToString();
                                contact.City = rowsAddresses[0]["ACITY"].ToString();
                                contact.State = rowsAddresses[0]["ASTATE"].ToString();
                                contact.PostalCode = rowsAddresses[0]["APSTLCD"].ToString();
                                contact.Country = rowsAddresses[0]["ACNTRY"].ToString();
                            }
                            // Added only after the optional address fields are set, giving one
                            // entry per summary row in table order.
                            contacts.Add(contact.GetAsCompany());
                        }
                    }
                    catch (System.Exception exception)
                    {
                        string extraInfo = ".";
                        if (!string.IsNullOrEmpty(cctid))
                        {
                            extraInfo = " " + cctid + ".";
                        }

                        LogExceptionAndThrow(exception, "reading data for AB Company Contact" + extraInfo);
                    }
                }
            }
            finally
            {
                if (workingSet != null)
                {
                    workingSet.Dispose();
                }
            }
            return contacts;

        }

        /// <summary>
        /// Maps the inactive flag text to a status: "True" gives Inactive, "False" gives Active,
        /// and anything bool.TryParse rejects, such as the empty text from DBNull or "1", gives an
        /// empty string.
        /// </summary>
        private static string GetStatusValue(string statusAsString)
        {
            string status = string.Empty;
            bool flag = false;
            if (bool.TryParse(statusAsString, out flag))
            {
                if (flag == true)
                {
                    status = "Inactive";
                }
                else
                {
                    status = "Active";
                }

            }
            return status;
        }

        /// <summary>
        /// Collects the trade column of each matched row in order; a null or empty array gives an
        /// empty result.
        /// </summary>
        private static string[] GetTrades(DataRow[] dataRows)
        {
            List<string> trades = new List<string>();
            if (dataRows != null)
            {
                foreach (DataRow row in dataRows)
                {
                    trades.Add(row["TTRADE"].ToString());
                }
            }
            return trades.ToArray();
        }

        /// <summary>
        /// Returns the labels of the flags whose text parses as true, in the fixed order MBE, WBE,
        /// SBE, DBE, VBE; for example "True", "False", "", "true", "x" give MBE and DBE.
        /// </summary>
        private static string[] GetBusinessEnterpriseTypes(string mbe,
            string wbe,
            string sbe,
            string dbe,
            string vbe)
        {
            List<string> types = new List<string>();
            // One flag is reused for all five parses; each TryParse overwrites it, and it is read
            // only when that parse succeeds.
            bool flag = false;
            if (bool.TryParse(mbe, out flag))
            {
                if (flag == true)
                {
                    types.Add("MBE");
                }
            }
            if (bool.TryParse(wbe, out flag))
            {
                if (flag == true)
                {
                    types.Add("WBE");
                }
            }
            if (bool.TryParse(sbe, out flag))
            {
                if (flag == true)
                {
                    types.Add("SBE");
                }
            }
            if (bool.TryParse(dbe, out flag))
            {
                if (flag == true)
                {
                    types.Add("DBE");
                }
            }
            if (bool.TryParse(vbe, out flag))
            {
                if (flag == true)
                {
                    types.Add("VBE");
                }
            }
            return types.ToArray();
        }

        /// <summary>
        /// Always throws: it first writes a stop-severity log entry holding the full exception
        /// text, then maps three known message patterns to specific user messages.
        /// </summary>
        private static void LogExceptionAndThrow(System.Exception ex, string location)
        {
            Sage.Logging.LogEntry entry = new Sage.Logging.LogEntry();
            entry.LogType = Sage.Logging.LogType.AppEvent;
            entry.Severity = Sage.Logging.LogSeverity.Stop;
            entry.Task = string.Format(StringResource.GetContactRecords);
            // The logged message is the generic error text plus the location phrase, so the log
            // keeps the location even when the thrown message is replaced below.
            string msg = string.Format(StringResource.ErrorContactList) + location;
            entry.Message = msg;
            entry.Details = ex.ToString();
            entry.Create();
            // These are exact, case-sensitive comparisons; any other message keeps the generic
            // text with the location.
            if (ex.Message.Equals("File in use"))
            {
                msg = string.Format(StringResource.ErrorABMInUse);
            }
            else if (ex.Message.Equals("Corrupt data"))
            {
                msg = string.Format(StringResource.ErrorABMCorrupt);
            }
            else if (ex.Message.Contains("The table") && ex.Message.Contains("is not available in this Sage CRE data provider connection"))
            {
                msg = string.Format(StringResource.ErrorABMNotFound);
            }
            // The original exception becomes the inner exception, so callers can still reach its
            // details.
            throw new ContactListProviderException(msg, ex);
        }
    }
}
