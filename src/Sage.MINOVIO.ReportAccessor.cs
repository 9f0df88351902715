/*
 * Builds report list XML and produces the lists around it: data folders a user may open, jobs read
 * from Job Cost, and table-to-field maps used to filter reports by job or vendor.
 * ReportListElement holds ReportListItemElement objects, each holding ReportParameterElement and
 * DataFileElement objects; adding or assigning children stores copies, and ToXML walks the tree
 * top-down into ReportList, ReportListItem and ReportParameter elements. DataFolderListProvider
 * intersects company data folders with role security rows, JobListProvider runs a stored procedure
 * and converts its rows through InternalContact, and the TableListForFilter subclasses feed
 * FieldListForFilter, which keys each table by file type and record type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sage.Data.AOF;
using Sage.AOF;
using Sage.Data.CRE;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using System.Security;
using Sage.Logging;
using Sage.Business.CRE;
using Sage.Data.CRE.Marshal;
using System.Data;
using Sage.MINOVIO.ReportAccessor.Data;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Xml Element that is returned to CRE from Print_To_Accessor requests.
    /// </summary>
    public class ReportListElement
    {
        /// <summary>
        /// Report access status enumeration.
        /// </summary>
        private enum ReportAccessStatusEnum : int
        {
            /// <summary>
            /// StatusAsBoolean is the only public view of this enum: ReportAccessSuccessful reads
            /// as true and any other value as false.
            /// </summary>
            ReportAccessFailed = 0,
            ReportAccessSuccessful
        };

        #region Report List Element Properties

        /// <summary>
        /// A new list reports success until a caller sets StatusAsBoolean to false; the message
        /// field does not change with it, so a failure needs its own Message as well.
        /// </summary>
        private ReportAccessStatusEnum _status = ReportAccessStatusEnum.ReportAccessSuccessful;
        /// <summary>
        /// Report Status.
        /// </summary>
        private ReportAccessStatusEnum Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Gets or sets the report access status as boolean.
        /// </summary>
        /// <value>
        /// <c>true</c> if report access was successful, <c>false</c> if report access failed.
        /// </value>
        public bool StatusAsBoolean
        {
            get
            {
                // Only the two members round-trip through this property: false stores
                // ReportAccessFailed and true stores ReportAccessSuccessful.
                return _status == ReportAccessStatusEnum.ReportAccessSuccessful;
            }

            set
            {
                _status = (value) ? ReportAccessStatusEnum.ReportAccessSuccessful : ReportAccessStatusEnum.ReportAccessFailed;
            }
        }

        /// <summary>
        /// Default text paired with the default success status. ToXML writes it as the Message
        /// attribute, and since XAttribute rejects a null value, setting Message to null makes
        /// ToXML throw.
        /// </summary>
        private string _message = "Report list was generated successfully.";
        /// <summary>
        /// Response Message.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// Items that arrive through the setter or the add methods are stored as copies; the getter
        /// hands out the list itself, so a caller that adds to it directly stores the original
        /// object without copying.
        /// </summary>
        private List<ReportListItemElement> _reportListItemElements = new List<ReportListItemElement>();
        /// <summary>
        /// Report list items.
        /// </summary>
        public List<ReportListItemElement> ReportListItemElements
        {
            get
            {
                // Recreates the list if the field is ever null, so readers never receive null from
                // this getter.
                if (_reportListItemElements == null)
                    _reportListItemElements = new List<ReportListItemElement>();
                return _reportListItemElements;
            }
            set
            {
                // Starts from an empty list and copies each element of value into it, so neither
                // the caller's list nor its items are shared with this object. Value must not be
                // null, because the loop enumerates it. Assigning the property its own current
                // value still works, since value refers to the old list while the new one is being
                // filled.
                _reportListItemElements = new List<ReportListItemElement>();
                foreach (var reportListItemElement in value)
                {
                    AddReportListItemElement(reportListItemElement);
                }
            }
        }

        /// <summary>
        /// Used by the copy constructor; the item list goes through the copying setter, so passing
        /// a null list throws here.
        /// </summary>
        private ReportListElement(ReportAccessStatusEnum status, string message, List<ReportListItemElement> reportListItemElements)
        {
            Status = status;
            Message = message;
            ReportListItemElements = reportListItemElements;
        }

        /// <summary>
        /// Copies status and message and clones every item through the list setter, so the new
        /// object shares no items with the source.
        /// </summary>
        private ReportListElement(ReportListElement reportListElement)
            : this(reportListElement.Status, reportListElement.Message, reportListElement.ReportListItemElements)
        {
        }

        /// <summary>
        /// Starts with success status, the default message and an empty item list, all from the
        /// field initializers.
        /// </summary>
        public ReportListElement()
        {
        }

        #endregion // Report List Element Properties.

        #region Public Methods

        /// <summary>
        /// Adds the report list item element.
        /// </summary>
        /// <param name="reportListItemElement">The report list item element.</param>
        public void AddReportListItemElement(ReportListItemElement reportListItemElement)
        {
            // Stores a copy made by the ReportListItemElement copy constructor, which in turn
            // copies its parameters and data files, so later changes to the passed item do not
            // reach this list. A null item throws inside that constructor.
            ReportListItemElements.Add(new ReportListItemElement(reportListItemElement));
        }

        /// <summary>
        /// Adds the report list item element list.
        /// </summary>
        /// <param name="reportListItemElements">The report list item elements.</param>
        public void AddReportListItemElementList(List<ReportListItemElement> reportListItemElements)
        {
            // Appends copies in the given order after any items already held, whereas assigning
            // ReportListItemElements replaces them.
            foreach (var reportListItemElement in reportListItemElements)
            {
                AddReportListItemElement(reportListItemElement);
            }
        }

        /// <summary>
        /// Returns the XML representation.
        /// </summary>
        /// <returns></returns>
        public XElement ToXML()
        {
            // Status is written from the boolean view, so the attribute reads true or false; for
            // example a failed list with message text "X" gives Status="false" and Message="X".
            XElement reportListElementElement =
                new XElement("ReportList",
                    new XAttribute("Status", this.StatusAsBoolean),
                    new XAttribute("Message", this.Message));

            // The ReportListItems child is left out entirely when there are no items, so a reader
            // of this XML has to treat a missing element as an empty list.
            if (this.ReportListItemElements.Count > 0)
            {
                List<XElement> reportListItemXmlElements = new List<XElement>();

                foreach (ReportListItemElement reportListItemElement in this.ReportListItemElements)
                {
                    // Wrapping in new XElement copies the tree returned by the item's ToXML before
                    // it is collected.
                    reportListItemXmlElements.Add(new XElement(reportListItemElement.ToXML()));
                }

                XElement reportListItemElementsElement = new XElement("ReportListItems", reportListItemXmlElements.ToArray());
                reportListElementElement.Add(reportListItemElementsElement);
            }

            return reportListElementElement;
        }

        /// <summary>
        /// Returns the string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Rebuilds and serializes the whole tree, including every item, parameter and data
            // file, on each call.
            return this.ToXML().ToString();
        }

        #endregion // Public Methods.
    }

    /// <summary>
    /// One report of the report list, with its parameters and data files.
    /// </summary>
    public class ReportListItemElement
    {
        #region Report List Item Element Properties

        /// <summary>
        /// Written as the ID attribute; if it is set to null, ToXML throws because XAttribute
        /// rejects null values, and the same holds for ReportName.
        /// </summary>
        private string _identifier = string.Empty;
        /// <summary>
        /// Identifier.
        /// </summary>
        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        private string _reportName = string.Empty;
        /// <summary>
        /// Report Name.
        /// </summary>
        public string ReportName
        {
            get { return _reportName; }
            set { _reportName = value; }
        }

        /// <summary>
        /// Starts as UndefinedType, which is also what ReportTypeIntToEnum returns for integers the
        /// enum does not define.
        /// </summary>
        private ReportTypeEnum _reportType = ReportTypeEnum.UndefinedType;
        /// <summary>
        /// Report Type.
        /// </summary>
        public ReportTypeEnum ReportType
        {
            get { return _reportType; }
            set { _reportType = value; }
        }

        /// <summary>
        /// As with DataFileElements below, the getter returns the live list, while the setter and
        /// AddReportParameterElement store copies.
        /// </summary>
        private List<ReportParameterElement> _reportParameterElements = new List<ReportParameterElement>();
        /// <summary>
        /// Report parameters. Assigning a list keeps copies of its elements.
        /// </summary>
        public List<ReportParameterElement> ReportParameterElements
        {
            get
            {
                if (_reportParameterElements == null)
                    _reportParameterElements = new List<ReportParameterElement>();
                return _reportParameterElements;
            }
            set
            {
                // Value must not be null; each element goes through AddReportParameterElement, so
                // the copying rule lives in one method.
                _reportParameterElements = new List<ReportParameterElement>();
                foreach (var reportParameterElement in value)
                {
                    AddReportParameterElement(reportParameterElement);
                }
            }
        }

        private List<DataFileElement> _dataFileElements = new List<DataFileElement>();
        /// <summary>
        /// Data files. Assigning a list keeps copies of its elements.
        /// </summary>
        public List<DataFileElement> DataFileElements
        {
            get
            {
                if (_dataFileElements == null)
                    _dataFileElements = new List<DataFileElement>();
                return _dataFileElements;
            }
            set
            {
                // Value must not be null; each element is cloned through AddDataFileElement.
                _dataFileElements = new List<DataFileElement>();
                foreach (var dataFileElement in value)
                {
                    AddDataFileElement(dataFileElement);
                }
            }
        }

        /// <summary>
        /// Assigns both lists through their setters, so this object ends up with its own copies of
        /// every parameter and data file; null lists throw.
        /// </summary>
        public ReportListItemElement(string identifier, string reportName, ReportTypeEnum reportType,
            List<ReportParameterElement> reportParameterElements, List<DataFileElement> dataFileElements)
        {
            Identifier = identifier;
            ReportName = reportName;
            ReportType = reportType;
            ReportParameterElements = reportParameterElements;
            DataFileElements = dataFileElements;
        }

        /// <summary>
        /// Copies the scalar values directly and clones both lists element by element through the
        /// main constructor's setters.
        /// </summary>
        public ReportListItemElement(ReportListItemElement reportListItemElement)
            : this(reportListItemElement.Identifier, reportListItemElement.ReportName, reportListItemElement.ReportType,
                   reportListItemElement.ReportParameterElements, reportListItemElement.DataFileElements)
        {
        }

        #endregion // Report List Item Element Properties.

        #region Public Methods

        /// <summary>
        /// Gives the member of ReportTypeEnum with that value, or UndefinedType when there is none.
        /// </summary>
        public static ReportTypeEnum ReportTypeIntToEnum(int reportType)
        {
            // Example: an int equal to a defined member's value is cast to that member; any other
            // int, such as one beyond every defined value, returns UndefinedType instead of an
            // unnamed enum value.
            if (Enum.IsDefined(typeof(ReportTypeEnum), reportType))
                return (ReportTypeEnum)reportType;
            return ReportTypeEnum.UndefinedType;
        }

        public void AddReportParameterElement(ReportParameterElement reportParameterElement)
        {
            // Clones through the ReportParameterElement copy constructor, so all six values,
            // including the optional date flag and label, are carried over.
            ReportParameterElements.Add(new ReportParameterElement(reportParameterElement));
        }

        public void AddDataFileElement(DataFileElement dataFileElement)
        {
            // Clones through DataFileElement's copy constructor before adding, so the caller's
            // object is not stored.
            DataFileElements.Add(new DataFileElement(dataFileElement));
        }

        /// <summary>
        /// Returns the XML representation.
        /// </summary>
        /// <returns></returns>
        public XElement ToXML()
        {
            // Both child containers are emitted even when empty, unlike ReportListElement, which
            // leaves out ReportListItems when it has no items.
            List<XElement> reportParameterXmlElements = new List<XElement>();
            foreach (ReportParameterElement reportParameterElement in this.ReportParameterElements)
            {
                reportParameterXmlElements.Add(new XElement(reportParameterElement.ToXML()));
            }

            List<XElement> dataFileXmlElements = new List<XElement>();
            foreach (DataFileElement dataFileElement in this.DataFileElements)
            {
                dataFileXmlElements.Add(new XElement(dataFileElement.ToXML()));
            }

            // XAttribute stores an enum by its name, not its number, so the default writes
            // ReportType="UndefinedType". Identifier and ReportName must be non-null here.
            return new XElement("ReportListItem",
                new XAttribute("ID", this.Identifier),
                new XAttribute("ReportName", this.ReportName),
                new XAttribute("ReportType", this.ReportType),
                new XElement("ReportParameters", reportParameterXmlElements.ToArray()),
                new XElement("DataFiles", dataFileXmlElements.ToArray()));
        }

        /// <summary>
        /// Returns the string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.ToXML().ToString();
        }

        #endregion // Public Methods.
    }

    /// <summary>
    /// Collects InternalApplication objects and keeps running counts of applications and report
    /// names beside the list.
    /// </summary>
    internal class InternalReportList
    {
        private List<InternalApplication> _reportApps;
        private ushort _numApps;
        /// <summary>
        /// Both counters are ushort and so hold at most 65535; AddApplication is the only code here
        /// that changes them.
        /// </summary>
        private ushort _numReportNames;

        public List<InternalApplication> ReportApps
        {
            get
            {
                // Created on first read, so a new instance never exposes a null list.
                if (_reportApps == null)
                    _reportApps = new List<InternalApplication>();
                return _reportApps;
            }
        }

        /// <summary>
        /// Adding through ReportApps directly leaves both counters unchanged; only this method
        /// keeps them in step with the list. Each call adds one application plus that application's
        /// own report-name count; for example, adding apps with 3 and then 4 names gives counts of
        /// 2 and 7.
        /// </summary>
        public void AddApplication(InternalApplication newApp)
        {
            ReportApps.Add(newApp);
            _numApps++;
            _numReportNames += newApp._numReportNames;
        }
    }

    /// <summary>
    /// Works out which data folders one user may open by intersecting the folders registered on
    /// companies with the folders granted through security role activities.
    /// </summary>
    public class DataFolderListProvider
    {
        #region Class Member Variables

        string _username;
        /// <summary>
        /// Passed to IsSecurityRoleActivityAccessible for every activity row; how it affects access
        /// is decided there.
        /// </summary>
        bool _validAppAdmin;

        #endregion

        #region Constructor(s) & Destructor

        /// <summary>
        /// Initializes a new instance of the DataFolderListProvider class.
        /// </summary>
        public DataFolderListProvider(string username, SecureString password, bool validAppAdmin)
        {
            // Only the user name and the admin flag are kept; the password argument is not stored.
            _username = username;
            _validAppAdmin = validAppAdmin;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets an array of DataFolder objects.
        /// </summary>
        /// <returns>Array of DataFolder objects</returns>
        public Connection[] GetDataFolderList()
        {
            //get the list of company records
            CompanyList clist = CompanyList.GetList();

            //get the temp list of data folders from all of the companies
            List<string> aTempMasterFolderList = new List<string>();
            // Gathers every company's folders, upper-cased so paths that differ only in letter
            // case count once; for example "data" and "DATA" leave the single entry "DATA". This
            // loop runs outside the try, so a failure here reaches the caller unwrapped.
            foreach (Company comp in clist.Companies)
            {
                foreach(DataFolderHintPath aPath in comp.DataFolders)
                {
                    // List.Contains is a linear search, so each check costs time in proportion to
                    // the folders already gathered.
                    if (!aTempMasterFolderList.Contains(aPath.DataFolderPath.ToUpper()))
                    {
                        aTempMasterFolderList.Add(aPath.DataFolderPath.ToUpper());
                    }
                }
            }

            //create the list to return
            List<Connection> data_folders = new List<Connection>();

            //try to build the list of data folders that this user has access to
            try
            {
                // A null or empty role activity table skips everything below and returns an empty
                // array rather than failing.
                DataTable aRoleActivityTable = DataHelpers.GetSecurityRoleActivitiesForCompany();

                // Inside this branch, when security is enabled the user must have at least one
                // role row or no folder is returned; when security is disabled the role table is
                // not checked and each row's access is left to IsSecurityRoleActivityAccessible.
                if ((aRoleActivityTable != null) && (aRoleActivityTable.Rows != null) && (aRoleActivityTable.Rows.Count > 0))
                {
                    //get the table of users roles
                    DataTable aUserRolesTable = DataHelpers.GetRolesForSecurityUser(this._username);

                    //check to see if we got a valid role table
                    if (((Utility.IsSecurityEnabled()) && (aUserRolesTable != null) && (aUserRolesTable.Rows != null) && (aUserRolesTable.Rows.Count > 0)) ||
                        (!Utility.IsSecurityEnabled()) )
                    {
                        //loop through the role activity list
                        foreach (DataRow aRoleActivityRow in aRoleActivityTable.Rows)
                        {
                            // Tests each activity row against the user's roles and the admin flag;
                            // rows that fail are skipped without error.
                            if (DataHelpers.IsSecurityRoleActivityAccessible(aUserRolesTable, aRoleActivityRow, this._validAppAdmin))
                            {
                                string aDataFolderValueAsString = string.Empty;
                                string aDataFolderPath = string.Empty;

                                //should be a good row, now determine the integer value and convert
                                if (DataHelpers.IsValidDataFolder(aRoleActivityRow, out aDataFolderValueAsString, out aDataFolderPath))
                                {
                                    // IsValidDataFolder supplied the value string and the path;
                                    // the path is upper-cased so it compares with the master list,
                                    // which was built the same way.
                                    Connection newDataFolder = new Connection(aDataFolderValueAsString, aDataFolderPath.ToUpper(), aDataFolderPath.ToUpper());

                                    //check to see if this data folder is in our master list
                                    if (aTempMasterFolderList.Contains(aDataFolderPath.ToUpper()))
                                    {
                                        //check to see if this folder has been assigned to the user
                                        if (!data_folders.Contains(newDataFolder))
                                        {
                                            // A folder is added only when it is both granted and
                                            // registered on some company, and only once, as judged
                                            // by Connection's own equality.
                                            data_folders.Add(newDataFolder);
                                        }
                                    }
                                }
                            }
                        } //end foreach
                    }  //end if
                }  //end if
            }
            catch
            {
                // Any exception from the security lookups or the loop is replaced by one carrying
                // only the formatted message with the user name; the original exception is not
                // attached to it.
                string error = string.Format(StringResource.DataFolderListError, this._username);
                // The exception type is private to this class, so code outside it can catch the
                // exception only as Exception.
                throw new DataFolderListProviderException(error);
            }

            // Order follows the role activity rows, not the company list.
            return data_folders.ToArray();
        }

        #endregion // Public Methods

        #region DataFolderListProviderException Class

        /// <summary>
        /// Carries the message built from StringResource.DataFolderListError and the user name out
        /// of GetDataFolderList.
        /// </summary>
        private class DataFolderListProviderException : Exception
        {
            public DataFolderListProviderException(string message)
                : base(message) { }

            public DataFolderListProviderException(string message, Exception innerException)
                : base(message, innerException) { }
        }

        #endregion
    }

    /// <summary>
    /// Provides job list from Job Cost database.
    /// </summary>
    public static class JobListProvider
    {
        /// <summary>
        /// Gets an array of Job objects.
        /// </summary>
        /// <returns>Array of Job objects</returns>
        public static Job[] GetJobs()
        {
            // Stays empty when the query returns no table, so callers get an empty array rather
            // than null.
            List<Job> jobs = new List<Job>();

            //custom select query to retrieve the different fields
            System.Data.DataTable dtJobs = null;
            // A failure in running the query is logged first and then rethrown as
            // JobListProviderException with the original as its inner exception.
            try
            {
                dtJobs = GetJobsDataTable();
            }
            catch (Exception ex)
            {
                FormattingService formattingService = new FormattingService();
                LogEntry aEntry = new LogEntry();
                aEntry.LogType = LogType.Error;
                aEntry.Severity = LogSeverity.Error;
                // The log entry records the generic retrieval message; only the thrown exception
                // may carry one of the specific messages chosen below.
                aEntry.Task = formattingService.ReplaceDescriptions(string.Format(StringResource.GetJobRecords));
                string aMessage = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorRetrievingJobs));
                aEntry.Message = aMessage;
                aEntry.Details = ex.ToString();
                aEntry.Create();

                // Matches are exact and case-sensitive against the exception's message; for
                // example "Corrupt data" logs the generic text but throws with ErrorJCMCorrupt,
                // while an unmatched message keeps the generic text. The specific messages are not
                // passed through ReplaceDescriptions.
                if (ex.Message.Equals("File in use"))
                {
                    aMessage = string.Format(StringResource.ErrorJCMInUse);
                }
                else if (ex.Message.Equals("Corrupt data"))
                {
                    aMessage = string.Format(StringResource.ErrorJCMCorrupt);
                }
                else if (ex.Message.Contains("The table") && ex.Message.Contains("is not available in this Sage CRE data provider connection"))
                {
                    aMessage = string.Format(StringResource.ErrorJCMNotFound);
                }

                throw new JobListProviderException(aMessage, ex);
            }

            // A null table, or one with null Rows, skips conversion and returns an empty array.
            if ((dtJobs != null) && (dtJobs.Rows != null))
            {
                //default empty string
                string aJobLocator = string.Empty;

                // A failure on any row aborts the whole list; jobs converted before it are
                // discarded along with the thrown exception.
                try
                {
                    foreach (DataRow aRow in dtJobs.Rows)
                    {
                        //default empty string
                        aJobLocator = string.Empty;

                        // The locator is reset before each row and read first, so if a later
                        // column of this row fails, the error message ends with this row's job; if
                        // reading JOB itself fails, no suffix is added. A DBNull value becomes an
                        // empty string through ToString.
                        aJobLocator = aRow["JOB"].ToString();

                        //construct a converted record
                        InternalContact aContact = new InternalContact();
                        // The job code serves as both identifier and name.
                        aContact.UniqueIdentifier = aJobLocator;
                        aContact.Name = aJobLocator;
                        aContact.Description = aRow["JDESC"].ToString();
                        // Numeric status codes become text through GetStatusValue; unknown or
                        // non-numeric codes become an empty string.
                        aContact.Status = GetStatusValue(aRow["JSTATUS"].ToString());
                        aContact.Address1 = aRow["JADDR1"].ToString();
                        aContact.Address2 = aRow["JADDR2"].ToString();
                        aContact.City = aRow["JCITY"].ToString();
                        aContact.State = aRow["JSTATE"].ToString();
                        aContact.PostalCode = aRow["JZIP"].ToString();
                        aContact.Phone = aRow["JSPHN"].ToString();
                        aContact.Fax = aRow["JFPHN"].ToString();
                        aContact.Mobile = aRow["JPHN"].ToString();

                        // A new InternalContact per row keeps rows from sharing values; GetAsJob
                        // marks it as a job and copies the fields a Job takes.
                        jobs.Add(aContact.GetAsJob());
                    }
                }
                catch (Exception ex)
                {
                    FormattingService formattingService = new FormattingService();
                    LogEntry aEntry = new LogEntry();
                    aEntry.LogType = LogType.Error;
                    aEntry.Severity = LogSeverity.Error;
                    aEntry.Task = formattingService.ReplaceDescriptions(string.Format(StringResource.GetJobRecords));

                    // Unlike the first catch, the message logged here is the same one thrown,
                    // including the job suffix.
                    string aMessage = formattingService.ReplaceDescriptions(string.Format(StringResource.ErrorReadingJobData));

                    // For example, if the row for job 100 fails, the message is the resource text
                    // directly followed by 100; no separator is added here.
                    if (!string.IsNullOrEmpty(aJobLocator))
                        aMessage += aJobLocator;

                    aEntry.Message = aMessage;
                    aEntry.Details = ex.ToString();
                    aEntry.Create();

                    throw new JobListProviderException(aMessage, ex);
                }
            }

            return jobs.ToArray();
        }

        /// <summary>
        /// Opens an accessor on the current session's company data folder connection and runs the
        /// Job Cost summary procedure through the CALL string built by JCCommandProvider.
        /// </summary>
        private static System.Data.DataTable GetJobsDataTable()
        {
            //default value
            System.Data.DataTable aJobTable = null;

            Sage.Data.AOF.DataAccessor accessor = new DataAccessor(CRESessionFactory.GetCRESession().CompanyDataFolderConnection);

            //create the command provider
            JCCommandProvider commandProvider = new JCCommandProvider();

            //create a new working set
            WorkingSet ws = new WorkingSet();

            // The working set is disposed whether or not the query throws; any exception still
            // propagates to GetJobs, which logs and wraps it.
            try
            {
                //assign the table to the return object
                aJobTable = accessor.GetDataTable(commandProvider.Command("spJCAllJobsSummary"), ws);
            }
            finally
            {
                ws.Dispose();
            }

            // Null here only if GetDataTable itself returned null, which GetJobs treats as no
            // jobs.
            return aJobTable;
        }

        private static string GetStatusValue(string statusAsString)
        {
            string retVal = string.Empty;
            int statusValue;
            // Int32.TryParse accepts surrounding spaces and a sign, so " 2 " gives "In progress";
            // non-numeric text, an empty string and any other number such as 0 or 4 give an empty
            // string.
            if (Int32.TryParse(statusAsString, out statusValue))
            {
                //select mapping value
                switch (statusValue)
                {
                    case 1:
                        {
                            retVal = "Unstarted";
                            break;
                        }

                    case 2:
                        {
                            retVal = "In progress";
                            break;
                        }

                    case 3:
                        {
                            retVal = "Closed";
                            break;
                        }
                    default:
                        break;
                }
            }

            return retVal;
        }

        #region JobListProviderException Class

        /// <summary>
        /// Provides specific information about job list failures.
        /// </summary>
        [Serializable]
        public class JobListProviderException : Exception
        {
            /// <summary>
            /// Initializes a new instance of the JobListProviderException
            /// class with default properties.
            /// </summary>
            public JobListProviderException()
                : base() { }
            /// <summary>
            /// Initializes a new instance of the JobListProviderException
            /// class with a specified message.
            /// </summary>
            /// <param name="message">Message associated with the exception</param>
            public JobListProviderException(string message)
                : base(message) { }
            /// <summary>
            /// Initializes a new instance of the JobListProviderException
            /// class with a specified message and inner exception.
            /// </summary>
            /// <param name="message">Message associated with the exception</param>
            /// <param name="innerException">The inner exception</param>
            public JobListProviderException(string message, Exception innerException)
                : base(message, innerException) { }
            /// <summary>
            /// Initializes a new instance of the JobListProviderException
            /// class with serialized data.
            /// </summary>
            /// <param name="info">the System.Runtime.Serialization.SerializationInfo
            /// that holds the serialized object data about the exception being
            /// thrown</param>
            /// <param name="context">the System.Runtime.Serialization.StreamingContext
            /// that contains contextual information about the source or destination</param>
            protected JobListProviderException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }

        #endregion

    }

    /// <summary>
    /// Describes one report parameter and writes it as a ReportParameter XML element; the many
    /// constructors differ only in which optional values they take.
    /// </summary>
    public class ReportParameterElement
    {
        #region Report Parameter Element Properties

        private string _identifier = string.Empty;
        /// <summary>
        /// Identifier.
        /// </summary>
        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        /// <summary>
        /// Defaults to required; every constructor without an isRequired argument passes true.
        /// </summary>
        private bool _isRequired = true;
        /// <summary>
        /// Required.
        /// </summary>
        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        private string _paramName = string.Empty;
        /// <summary>
        /// Parameter Name.
        /// </summary>
        public string ParamName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        private string _paramType = string.Empty;
        /// <summary>
        /// Parameter Type.
        /// </summary>
        public string ParamType
        {
            get { return _paramType; }
            set { _paramType = value; }
        }

        /// <summary>
        /// Null leaves the IsReportDate attribute out of the XML; true or false writes it with that
        /// value.
        /// </summary>
        private bool? _isReportDate = null;
        /// <summary>
        /// Attribute for parameter type "Date".
        /// </summary>
        public bool? IsReportDate
        {
            get { return _isReportDate; }
            set { _isReportDate = value; }
        }

        /// <summary>
        /// Null or empty leaves the ParamLabel attribute out of the XML.
        /// </summary>
        private string _paramLabel = null;
        /// <summary>
        /// Label used for the parameter in the XML.
        /// </summary>
        public string ParamLabel
        {
            get { return _paramLabel; }
            set { _paramLabel = value; }
        }

        /// <summary>
        /// Every other constructor except the parameterless one ends up here, directly or through
        /// another overload.
        /// </summary>
        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType, bool? isReportDate, string paramLabel)
        {
            this.Identifier = identifier;
            this.IsRequired = isRequired;
            this.ParamName = paramName;
            this.ParamType = paramType;
            this.IsReportDate = isReportDate;
            this.ParamLabel = paramLabel;
        }

        /// <summary>
        /// A literal null as the last argument matches both this and the label overload below, so
        /// such a call needs a cast to pick one.
        /// </summary>
        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType, bool? isReportDate)
            : this(identifier, isRequired, paramName, paramType, isReportDate, null)
        {
        }

        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType, string paramLabel)
            : this(identifier, isRequired, paramName, paramType, null, paramLabel)
        {
        }

        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType)
            : this(identifier, isRequired, paramName, paramType, null, null)
        {
        }

        /// <summary>
        /// Same shape as the overloads above with IsRequired fixed to true.
        /// </summary>
        public ReportParameterElement(string identifier, string paramName, string paramType, bool? isReportDate, string paramLabel)
            : this(identifier, true, paramName, paramType, isReportDate, paramLabel)
        {
        }

        /// <summary>
        /// A literal null as the last argument here also matches the label overload below, so it
        /// needs a cast.
        /// </summary>
        public ReportParameterElement(string identifier, string paramName, string paramType, bool? isReportDate)
            : this(identifier, paramName, paramType, isReportDate, null)
        {
        }

        public ReportParameterElement(string identifier, string paramName, string paramType, string paramLabel)
            : this(identifier, paramName, paramType, null, paramLabel)
        {
        }

        public ReportParameterElement(string identifier, string paramName, string paramType)
            : this(identifier, paramName, paramType, null, null)
        {
        }

        /// <summary>
        /// Copies all six values; ReportListItemElement uses this when it stores parameters.
        /// </summary>
        public ReportParameterElement(ReportParameterElement reportParamElement)
            : this(reportParamElement.Identifier, reportParamElement.IsRequired, reportParamElement.ParamName, reportParamElement.ParamType, reportParamElement.IsReportDate, reportParamElement.ParamLabel)
        {
        }

        /// <summary>
        /// Keeps the field defaults: empty strings, required, no date flag and no label.
        /// </summary>
        public ReportParameterElement()
        {
        }

        #endregion // Report Parameter Element Properties.

        #region Public Methods

        /// <summary>
        /// Returns the XML representation.
        /// </summary>
        /// <returns></returns>
        public XElement ToXML()
        {
            // Identifier, ParamName and ParamType must be non-null, since XAttribute rejects null.
            // Example: a required parameter with IsReportDate false and no label gives
            // IsRequired="true" and IsReportDate="false" and no ParamLabel attribute.
            XElement aReportParamElement =
                new XElement("ReportParameter",
                    new XAttribute("ID", Identifier),
                    new XAttribute("IsRequired", IsRequired),
                    new XAttribute("ParamName", ParamName),
                    new XAttribute("ParamType", ParamType));

            if(IsReportDate != null)
                aReportParamElement.SetAttributeValue("IsReportDate", this.IsReportDate.Value);

            if(!String.IsNullOrEmpty(ParamLabel))
                aReportParamElement.SetAttributeValue("ParamLabel", this.ParamLabel);

            return aReportParamElement;
        }

        /// <summary>
        /// Returns the string representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.ToXML().ToString();
        }

        #endregion // Public Methods.
    }

    /// <summary>
    /// Holds (file type, record type) pairs naming the tables one application offers for a filter;
    /// subclasses fill the list in their constructors.
    /// </summary>
    internal abstract class TableListForFilter
    {
        protected List<KeyValuePair<string, string>> tableList = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Returns the list itself, not a copy, so anything a caller adds shows up in later reads.
        /// </summary>
        public List<KeyValuePair<string, string>> TableList
        {
            get
            {
                return this.tableList;
            }
        }

        /// <summary>
        /// Duplicate pairs are kept here; FieldListForFilter collapses them when it builds its
        /// keys.
        /// </summary>
        protected void AddTable(string fileType, string recordType)
        {
            this.tableList.Add(new KeyValuePair<string, string>(fileType, recordType));
        }
    }

    internal class ABTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ABTableListForJobFilter()
            : base()
        {
            //No filters avaiable for AB
        }

        #endregion
    }

    internal class ARTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ARTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // With DescriptionModeEnum.Code each record type uses its numbered name, otherwise its
            // descriptive name; for example the first pair is ARA with RECORD_1 in Code mode and
            // ARA with STATUS in any other mode, so the resulting keys differ by mode.
            base.AddTable("ARA", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "STATUS");
            base.AddTable("ARA", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_2" : "ACTIVITY");
            base.AddTable("ARA", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_3" : "DISTRIBUTION");
            base.AddTable("ARM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_5" : "CORRESPONDENCE");
            base.AddTable("ART", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class APTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public APTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // API and APM both use RECORD_2 or DISTRIBUTION, but their file types differ, so they
            // stay separate keys.
            base.AddTable("API", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_2" : "DISTRIBUTION");
            base.AddTable("APL", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "LIEN_WAIVER");
            base.AddTable("APM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_2" : "DISTRIBUTION");
        }
        #endregion
    }

    internal class BLTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public BLTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("BLM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "DRAW");
            base.AddTable("BLT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class CMTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CMTableListForJobFilter()
            : base()
        {
            //No filters available for CM
        }
        #endregion
    }

    internal class CNTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CNTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("CNM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "CONTRACT");
        }
        #endregion
    }

    internal class EQTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public EQTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("EQT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class GLTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public GLTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("GLT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class IATableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public IATableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("IAT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class JCTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public JCTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // Four record types of the same JCM file are listed, one pair each, followed by the
            // JCT transaction table.
            base.AddTable("JCM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "JOB");
            base.AddTable("JCM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_2" : "EXTRA");
            base.AddTable("JCM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_3" : "COST_CODE");
            base.AddTable("JCM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_4" : "CATEGORY");
            base.AddTable("JCT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class PJTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PJTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // PJM contributes RECORD_1 here and RECORD_2 in the vendor list.
            base.AddTable("PJM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "PROJECT");
        }
        #endregion
    }

    internal class PMTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PMTableListForJobFilter()
            : base()
        {
            //No filters available for PM
        }
        #endregion
    }

    internal class PRTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PRTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("PRT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TIME");
        }
        #endregion
    }

    internal class RTTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public RTTableListForJobFilter()
            : base()
        {
            //No filters available for RT
        }
        #endregion
    }

    internal class TCTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TCTableListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("TCT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TIME_ENTRY");
        }
        #endregion
    }

    internal class TXTableListForJobFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TXTableListForJobFilter()
            : base()
        {
            //No filters available for TX
        }
        #endregion
    }

    internal class APTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public APTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // These APM and API entries use RECORD_1, while the job list uses RECORD_2 for the
            // same files, so the two maps key different tables.
            base.AddTable("APM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "VENDOR");
            base.AddTable("API", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "INVOICE");
            base.AddTable("APL", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "LIEN_WAIVER");
        }
        #endregion
    }

    internal class ARTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ARTableListForVendorFilter()
            : base()
        {
            //No filters available for AR
        }
        #endregion
    }

    internal class ABTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ABTableListForVendorFilter()
            : base()
        {
            //No filters available for AB
        }
        #endregion
    }

    internal class BLTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public BLTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("BLT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class CMTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CMTableListForVendorFilter()
            : base()
        {
            //No filters available for CM
        }
        #endregion
    }

    internal class CNTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public CNTableListForVendorFilter()
            : base()
        {
            //No filters available for CN
        }
        #endregion
    }

    internal class EQTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public EQTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("EQT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class GLTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public GLTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("GLT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class IATableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public IATableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("IAT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class JCTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public JCTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // JCM contributes RECORD_5 here, a record type absent from the job list, which uses
            // RECORD_1 to RECORD_4.
            base.AddTable("JCM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_5" : "COMMITMENT");
            base.AddTable("JCT", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "TRANSACTION");
        }
        #endregion
    }

    internal class PJTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PJTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            base.AddTable("PJM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_2" : "SUBCONTRACT");
        }
        #endregion
    }

    internal class PMTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PMTableListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // PM has a table only for vendors, while CN has one only for jobs.
            base.AddTable("PMM", (descMode == Sage.Data.DescriptionModeEnum.Code) ? "RECORD_1" : "SUBMITTAL");
        }
        #endregion
    }

    internal class PRTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public PRTableListForVendorFilter()
            : base()
        {
            //No filters available for PR
        }
        #endregion
    }

    internal class RTTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public RTTableListForVendorFilter()
            : base()
        {
            //No filters available for RT
        }
        #endregion
    }

    internal class TCTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TCTableListForVendorFilter()
            : base()
        {
            //No filters available for TC
        }
        #endregion
    }

    internal class TXTableListForVendorFilter : TableListForFilter
    {
        #region Public Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TXTableListForVendorFilter()
            : base()
        {
            //No filters available for TX
        }
        #endregion
    }

    /// <summary>
    /// Maps each table, as file type and record type joined with an underscore, to the field that
    /// a filter on it uses.
    /// </summary>
    internal abstract class FieldListForFilter
    {
        /// <summary>
        /// Keys look like ARA_RECORD_1 in Code mode or ARA_STATUS otherwise.
        /// </summary>
        protected Dictionary<string, string> fieldList = new Dictionary<string, string>();

        public Dictionary<string, string> FieldList
        {
            get
            {
                // Returns the live dictionary, not a copy.
                return this.fieldList;
            }
        }

        protected void AddTables(TableListForFilter tableList, string field)
        {
            foreach (var table in tableList.TableList)
            {
                // The indexer overwrites an existing key instead of throwing as Add would, so if
                // two lists named the same table, the field of the list added later would be kept.
                this.fieldList[table.Key + "_" + table.Value] = field;
            }
        }
    }

    internal class FieldListForJobFilter : FieldListForFilter
    {
        /// <summary>
        /// Maps every table of the applications' job lists to the job field.
        /// </summary>
        public FieldListForJobFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // Every application's job list is built with the same description mode; lists with no
            // tables add nothing. None of these lists repeat a key, so the map holds 22 entries in
            // either mode and their order does not change the result.
            foreach (var tableList in new TableListForFilter[]
            {
                new APTableListForJobFilter(descMode),
                new ARTableListForJobFilter(descMode),
                new ABTableListForJobFilter(),
                new BLTableListForJobFilter(descMode),
                new CMTableListForJobFilter(),
                new CNTableListForJobFilter(descMode),
                new EQTableListForJobFilter(descMode),
                new GLTableListForJobFilter(descMode),
                new IATableListForJobFilter(descMode),
                new JCTableListForJobFilter(descMode),
                new PJTableListForJobFilter(descMode),
                new PMTableListForJobFilter(),
                new PRTableListForJobFilter(descMode),
                new RTTableListForJobFilter(),
                new TCTableListForJobFilter(descMode),
                new TXTableListForJobFilter()
            })
            {
                // Each table gets the same field value, so this map differs from the vendor map
                // only in the tables it covers and that value.
                base.AddTables(tableList, Utility.JobString);
            }
        }
    }

    internal class FieldListForVendorFilter : FieldListForFilter
    {
        /// <summary>
        /// Maps every table of the applications' vendor lists to the vendor field.
        /// </summary>
        public FieldListForVendorFilter(Sage.Data.DescriptionModeEnum descMode)
            : base()
        {
            // Built like the job map but from vendor tables, giving 11 entries in either mode,
            // again without repeated keys.
            foreach (var tableList in new TableListForFilter[]
            {
                new APTableListForVendorFilter(descMode),
                new ARTableListForVendorFilter(),
                new ABTableListForVendorFilter(),
                new BLTableListForVendorFilter(descMode),
                new CMTableListForVendorFilter(),
                new CNTableListForVendorFilter(),
                new EQTableListForVendorFilter(descMode),
                new GLTableListForVendorFilter(descMode),
                new IATableListForVendorFilter(descMode),
                new JCTableListForVendorFilter(descMode),
                new PJTableListForVendorFilter(descMode),
                new PMTableListForVendorFilter(descMode),
                new PRTableListForVendorFilter(),
                new RTTableListForVendorFilter(),
                new TCTableListForVendorFilter(),
                new TXTableListForVendorFilter()
            })
            {
                // Every vendor table maps to Utility.VendorString.
                base.AddTables(tableList, Utility.VendorString);
            }
        }
    }

}
