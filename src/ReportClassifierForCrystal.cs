/*
 * Decides whether a loaded report definition can be filtered by job or by vendor, and builds the
 * filter formula for each. The report is loaded from a path into a Report object, which supplies
 * its description mode and its table names. Every public query first loads the report if it is not
 * loaded yet. Support is checked by rebuilding a map from each application abbreviation to its job
 * and vendor lists of file type and record type pairs, then looking for any report table whose
 * pair appears in any of those lists. Filter text instead looks up each table's file type and
 * record type key in a field list and uses the first table that matches. Disposing the object
 * unloads the report.
 */
using System;
using System.Collections.Generic;
using Sage.Business.Reporting;
using Sage.Data;

namespace Sage.MINOVIO.ReportAccessor
{
    ///<summary>
    ///	This class determines the classifications (filters) that a Crystal Report can be classified by
    /// </summary>
    public class ReportClassifierForCrystal : IDisposable
    {
        // Members
        private string _reportPath = string.Empty;
        /// <summary>
        /// Set once Dispose has run, so that later calls do nothing.
        /// </summary>
        private bool _alreadyDisposed;
        /// <summary>
        /// Owned by this object: it is created in LoadReport and disposed in UnloadReport or when
        /// LoadReport replaces it.
        /// </summary>
        private Sage.Business.Reporting.Report _report = null;
        /// <summary>
        /// True only when the last Load call succeeded; every public query checks it and loads the
        /// report on demand when it is false.
        /// </summary>
        private bool _reportLoaded;
        /// <summary>
        /// Description mode read from the loaded report. It is passed to every file type and record
        /// type lookup and to many of the list constructors, so it must be set before the lists are
        /// built.
        /// </summary>
        private DescriptionModeEnum _descMode;
        /// <summary>
        /// Table names of the loaded report. While this is null, every scan over tables finds
        /// nothing: support checks return false, filter text is empty and ValidTables returns true.
        /// </summary>
        private string[] _tsTableNames = null;

        // filter definitions
        private string[] _appAbbr = new string[] 
        { "AP", "AR", "AB", "BL", "CM", "CN", "EQ", "GL", "IA", "JC", "PJ", "PM", "PR", "RT", "TC", "TX" };

        /// <summary>
        /// One table list per application for the job filter. Each exposes a TableList of file type
        /// and record type pairs, and all of them are recreated on every BuildTableListMap call.
        /// </summary>
        private APTableListForJobFilter _apTableListForJob;
        private ARTableListForJobFilter _arTableListForJob;
        private ABTableListForJobFilter _abTableListForJob;
        private BLTableListForJobFilter _blTableListForJob;
        private CMTableListForJobFilter _cmTableListForJob;
        private CNTableListForJobFilter _cnTableListForJob;
        private EQTableListForJobFilter _eqTableListForJob;
        private GLTableListForJobFilter _glTableListForJob;
        private IATableListForJobFilter _iaTableListForJob;
        private JCTableListForJobFilter _jcTableListForJob;
        private PJTableListForJobFilter _pjTableListForJob;
        private PMTableListForJobFilter _pmTableListForJob;
        private PRTableListForJobFilter _prTableListForJob;
        private RTTableListForJobFilter _rtTableListForJob;
        private TCTableListForJobFilter _tcTableListForJob;
        private TXTableListForJobFilter _txTableListForJob;
        /// <summary>
        /// The matching vendor filter lists, built and replaced together with the job lists.
        /// </summary>
        private APTableListForVendorFilter _apTableListForVendor;
        private ARTableListForVendorFilter _arTableListForVendor;
        private ABTableListForVendorFilter _abTableListForVendor;
        private BLTableListForVendorFilter _blTableListForVendor;
        private CMTableListForVendorFilter _cmTableListForVendor;
        private CNTableListForVendorFilter _cnTableListForVendor;
        private EQTableListForVendorFilter _eqTableListForVendor;
        private GLTableListForVendorFilter _glTableListForVendor;
        private IATableListForVendorFilter _iaTableListForVendor;
        private JCTableListForVendorFilter _jcTableListForVendor;
        private PJTableListForVendorFilter _pjTableListForVendor;
        private PMTableListForVendorFilter _pmTableListForVendor;
        private PRTableListForVendorFilter _prTableListForVendor;
        private RTTableListForVendorFilter _rtTableListForVendor;
        private TCTableListForVendorFilter _tcTableListForVendor;
        private TXTableListForVendorFilter _txTableListForVendor;

        // map of application names with the corresponding filter types and table list
        private Dictionary<string, Dictionary<InternalClassificationTypeEnum,
            List<KeyValuePair<string, string>>>> _tableListMap;

        /// <summary>
        /// Selects which of an application's two lists is consulted.
        /// </summary>
        internal enum InternalClassificationTypeEnum
        {
            Job,
            Vendor
        }

        /// <summary>
        /// Leaves the report path empty; LoadReport(string) sets one.
        /// </summary>
        public ReportClassifierForCrystal()
        {
        }

        /// <summary>
        /// Only stores the path; the report is not opened until LoadReport or one of the queries
        /// runs.
        /// </summary>
        public ReportClassifierForCrystal(string reportPath)
        {
            _reportPath = reportPath;
        }

        /// <summary>
        /// Passes false, so only the disposed flag is set and the report object is not touched from
        /// the finalizer.
        /// </summary>
        ~ReportClassifierForCrystal()
        {
            // The application is about to exit so this dtor may not get called.
            Dispose(false);
        }

        #region Public Methods

        /// <summary>
        /// Disposes any earlier Report, creates a new one and loads it from the stored path. Only a
        /// successful load refreshes the cached description mode and table names.
        /// </summary>
        public void LoadReport()
        {
            if (_report != null)
            {
                _report.Dispose();
            }
            _report = new Report();
            _reportLoaded = _report.Load(_reportPath);

            if (_reportLoaded)
            {
                _descMode = _report.GetDescriptionMode(true);
                _tsTableNames = _report.GetTableNames(false);
            }
        }

        /// <summary>
        /// Unloads any current report before the new path replaces the old one, then returns
        /// whether the new load succeeded.
        /// </summary>
        public bool LoadReport(string reportPath)
        {
            UnloadReport();
            _reportPath = reportPath;
            LoadReport();
            return (_reportLoaded);
        }

        /// <summary>
        /// Does nothing unless a report object exists, loaded or not. Otherwise it disposes the
        /// report and resets the path, mode and table names to their empty defaults.
        /// </summary>
        public void UnloadReport()
        {
            if (_report != null)
            {
                _report.Dispose();
                _report = null;
                _reportLoaded = false;
                _reportPath = string.Empty;
                _descMode = default(DescriptionModeEnum);
                _tsTableNames = null;
            }
        }

        /// <summary>
        /// Checks that default file names can be found for the file type of every report table.
        /// Each lookup that throws makes the result false. With bThrowException set, the first
        /// failure is raised as a new Exception that carries only the message, and the remaining
        /// tables are not checked. With no table names the result is true.
        /// </summary>
        public bool ValidTables(bool bThrowException)
        {
            if (!_reportLoaded)
            {
                LoadReport();
            }

            bool tablesValid = true;

            if (_tsTableNames != null)
            {
                foreach (var tsTableName in _tsTableNames)
                {
                    string tsFileType = Report.GetFileType(tsTableName, _descMode);

                    try
                    {
                        // Only whether this call throws matters here; its return value is not
                        // used.
                        FileHelpers.GetDefaultFileNamesForFileExtension(tsFileType);
                    }
                    catch(Exception ex)
                    {
                        tablesValid = false;
                        if (bThrowException)
                        {
                            throw new Exception(ex.Message);
                        }
                    }
                }
            }

            return tablesValid;
        }

        /// <summary>
        /// Rebuilds the table list map on every call, so the lists are built with the description
        /// mode of the report loaded now. It then asks whether any application's job list matches
        /// any table in the report.
        /// </summary>
        public bool SupportsJobFilter()
        {
            if (!_reportLoaded)
            {
                LoadReport();
            }

            BuildTableListMap();

            return SupportsFilterByApps(InternalClassificationTypeEnum.Job);
        }

        /// <summary>
        /// Follows the same path as SupportsJobFilter, but consults the vendor lists.
        /// </summary>
        public bool SupportsVendorFilter()
        {
            if (!_reportLoaded)
            {
                LoadReport();
            }

            BuildTableListMap();

            return SupportsFilterByApps(InternalClassificationTypeEnum.Vendor);
        }

        /// <summary>
        /// Returns a formula of the form {alias.field} = "value" for the first report table whose
        /// file type and record type key appears in the job field list. It returns an empty string
        /// if no table matches or no report is loaded. Example: a table with alias T1 whose key
        /// maps to field F, with jobValue 100, gives {T1.F} = "100".
        /// </summary>
        public string GetJobFilterText(string jobValue)
        {
            string jobFilterText = "";

            if (!_reportLoaded)
            {
                LoadReport();
            }

            // Field list keyed by file type and record type joined with an underscore, built with
            // the current description mode.
            var fieldList = new FieldListForJobFilter(_descMode);

            if (_tsTableNames != null)
            {
                foreach (var tsTableName in _tsTableNames)
                {
                    var fileType = Report.GetFileType(tsTableName, _descMode);
                    var recType = Report.GetRecordType(tsTableName, _descMode);
                    // Builds the key in the field list's format; for example, file type X and
                    // record type Y give X_Y.
                    string key = fileType + "_" + recType;
                    if (fieldList.FieldList.ContainsKey(key))
                    {
                        var field = fieldList.FieldList[key];
                        // The formula refers to the table by the alias the report uses for it, not
                        // by its table name.
                        var alias = _report.GetTableAliasForTableName(tsTableName);
                        jobFilterText = "{" + alias + "." + field + "} = " + "\"" + jobValue + "\"";
                        // Only the first matching table is used, in the order the report lists its
                        // tables.
                        break;
                    }
                }
            }

            return jobFilterText;
        }

        /// <summary>
        /// Mirrors GetJobFilterText, using the vendor field list.
        /// </summary>
        public string GetVendorFilterText(string vendorValue)
        {
            string vendorFilterText = "";

            if (!_reportLoaded)
            {
                LoadReport();
            }

            var fieldList = new FieldListForVendorFilter(_descMode);

            if (_tsTableNames != null)
            {
                foreach (var tsTableName in _tsTableNames)
                {
                    var fileType = Report.GetFileType(tsTableName, _descMode);
                    var recType = Report.GetRecordType(tsTableName, _descMode);
                    string key = fileType + "_" + recType;
                    if (fieldList.FieldList.ContainsKey(key))
                    {
                        var field = fieldList.FieldList[key];
                        var alias = _report.GetTableAliasForTableName(tsTableName);
                        vendorFilterText = "{" + alias + "." + field + "} = " + "\"" + vendorValue + "\"";
                        break;
                    } 
                }
            }

            return vendorFilterText;
        }

        #endregion

        #region Private Methods

        //------------------------------------------------------------------
        //   Initialization Methods
        //------------------------------------------------------------------

        private void InitializeFilterTableLists()
        {
            // Some lists take the current description mode and others do not. All of them are
            // replaced on each call, so the map always reflects the report that was loaded when it
            // was built.
            _apTableListForJob = new APTableListForJobFilter(_descMode);
            _arTableListForJob = new ARTableListForJobFilter(_descMode);
            _abTableListForJob = new ABTableListForJobFilter();
            _blTableListForJob = new BLTableListForJobFilter(_descMode);
            _cmTableListForJob = new CMTableListForJobFilter();
            _cnTableListForJob = new CNTableListForJobFilter(_descMode);
            _eqTableListForJob = new EQTableListForJobFilter(_descMode);
            _glTableListForJob = new GLTableListForJobFilter(_descMode);
            _iaTableListForJob = new IATableListForJobFilter(_descMode);
            _jcTableListForJob = new JCTableListForJobFilter(_descMode);
            _pjTableListForJob = new PJTableListForJobFilter(_descMode);
            _pmTableListForJob = new PMTableListForJobFilter();
            _prTableListForJob = new PRTableListForJobFilter(_descMode);
            _rtTableListForJob = new RTTableListForJobFilter();
            _tcTableListForJob = new TCTableListForJobFilter(_descMode);
            _txTableListForJob = new TXTableListForJobFilter();
            _apTableListForVendor = new APTableListForVendorFilter(_descMode);
            _arTableListForVendor = new ARTableListForVendorFilter();
            _abTableListForVendor = new ABTableListForVendorFilter();
            _blTableListForVendor = new BLTableListForVendorFilter(_descMode);
            _cmTableListForVendor = new CMTableListForVendorFilter();
            _cnTableListForVendor = new CNTableListForVendorFilter();
            _eqTableListForVendor = new EQTableListForVendorFilter(_descMode);
            _glTableListForVendor = new GLTableListForVendorFilter(_descMode);
            _iaTableListForVendor = new IATableListForVendorFilter(_descMode);
            _jcTableListForVendor = new JCTableListForVendorFilter(_descMode);
            _pjTableListForVendor = new PJTableListForVendorFilter(_descMode);
            _pmTableListForVendor = new PMTableListForVendorFilter(_descMode);
            _prTableListForVendor = new PRTableListForVendorFilter();
            _rtTableListForVendor = new RTTableListForVendorFilter();
            _tcTableListForVendor = new TCTableListForVendorFilter();
            _txTableListForVendor = new TXTableListForVendorFilter();
        }

        /// <summary>
        /// Tries the applications in _appAbbr order and stops at the first one whose list matches a
        /// report table.
        /// </summary>
        private bool SupportsFilterByApps(InternalClassificationTypeEnum filterType)
        {
            bool bSupport = false;

            foreach (var app in _appAbbr)
            {
                bSupport = SupportsFilterByApp(app, filterType);
                if (bSupport)
                {
                    break;
                }
            }

            return bSupport;
        }

        /// <summary>
        /// Looks up the list for one application and filter type, then tests that list against the
        /// report's tables.
        /// </summary>
        private bool SupportsFilterByApp(string app, InternalClassificationTypeEnum filterType)
        {
            return SupportsFilter(GetTableList(app, filterType));
        }

        /// <summary>
        /// Reads from the map built by BuildTableListMap. The indexer throws if the abbreviation is
        /// not a key, so every entry in _appAbbr needs a map entry.
        /// </summary>
        private List<KeyValuePair<string, string>> GetTableList(string app, InternalClassificationTypeEnum filterType)
        {
            return _tableListMap[app][filterType];
        }

        /// <summary>
        /// Replaces the whole map, so the method can run repeatedly. Reusing the old dictionary
        /// would make Add throw on the second fill.
        /// </summary>
        private void BuildTableListMap()
        {
            _tableListMap = new Dictionary<string, Dictionary<InternalClassificationTypeEnum, List<KeyValuePair<string, string>>>>();

            InitializeFilterTableLists();

            AddTableListToMap("AP", _apTableListForJob.TableList, _apTableListForVendor.TableList);
            AddTableListToMap("AR", _arTableListForJob.TableList, _arTableListForVendor.TableList);
            AddTableListToMap("AB", _abTableListForJob.TableList, _abTableListForVendor.TableList); 
            AddTableListToMap("BL", _blTableListForJob.TableList, _blTableListForVendor.TableList);
            AddTableListToMap("CM", _cmTableListForJob.TableList, _cmTableListForVendor.TableList);
            AddTableListToMap("CN", _cnTableListForJob.TableList, _cnTableListForVendor.TableList);
            AddTableListToMap("EQ", _eqTableListForJob.TableList, _eqTableListForVendor.TableList);
            AddTableListToMap("GL", _glTableListForJob.TableList, _glTableListForVendor.TableList);
            AddTableListToMap("IA", _iaTableListForJob.TableList, _iaTableListForVendor.TableList);
            AddTableListToMap("JC", _jcTableListForJob.TableList, _jcTableListForVendor.TableList);
            AddTableListToMap("PJ", _pjTableListForJob.TableList, _pjTableListForVendor.TableList);
            AddTableListToMap("PM", _pmTableListForJob.TableList, _pmTableListForVendor.TableList);
            AddTableListToMap("PR", _prTableListForJob.TableList, _prTableListForVendor.TableList);
            AddTableListToMap("RT", _rtTableListForJob.TableList, _rtTableListForVendor.TableList);
            AddTableListToMap("TC", _tcTableListForJob.TableList, _tcTableListForVendor.TableList);
            AddTableListToMap("TX", _txTableListForJob.TableList, _txTableListForVendor.TableList);
        }

        /// <summary>
        /// Stores one application's job and vendor lists under its abbreviation.
        /// </summary>
        private void AddTableListToMap(string appName,
            List<KeyValuePair<string, string>> jobTableList, List<KeyValuePair<string, string>> vendorTableList)
        {
            Dictionary<InternalClassificationTypeEnum, List<KeyValuePair<string, string>>> map =
                new Dictionary<InternalClassificationTypeEnum, List<KeyValuePair<string, string>>>();

            map.Add(InternalClassificationTypeEnum.Job, jobTableList);
            map.Add(InternalClassificationTypeEnum.Vendor, vendorTableList);

            // Add throws on a repeated abbreviation, which is why each fill starts from a new map.
            _tableListMap.Add(appName, map);
        }

        /// <summary>
        /// Returns true as soon as the file type and record type pair of any report table appears
        /// in the list. Returns false if the report has no table names.
        /// </summary>
        private bool SupportsFilter(List<KeyValuePair<string, string>> tableList)
        {
            bool bSupports = false;

            if (_tsTableNames != null)
            {
                foreach (var tsTableName in _tsTableNames)
                {
                    var fileType = Report.GetFileType(tsTableName, _descMode);
                    var recType = Report.GetRecordType(tsTableName, _descMode);

                    bSupports = SupportsFilter(fileType, recType, tableList);

                    if (bSupports)
                    {
                        // Both SupportsFilter overloads stop at the first match, so the cost
                        // depends on where the first match falls.
                        break; // any table in the report is enough to support
                    }
                }
            }

            return bSupports;
        }

        /// <summary>
        /// Compares both parts without regard to case under the current culture, and both parts
        /// must match the same entry. For example, file type x with record type y matches the entry
        /// (X, Y), but not (X, Z) together with (W, Y). An empty list gives false.
        /// </summary>
        private static bool SupportsFilter(string fileType, string recType, List<KeyValuePair<string, string>> tableList)
        {
            bool bSupports = false;

            foreach (var entry in tableList)
            {
                bSupports = (fileType.Equals(entry.Key, StringComparison.CurrentCultureIgnoreCase) &&
                    recType.Equals(entry.Value, StringComparison.CurrentCultureIgnoreCase));
                if (bSupports)
                {
                    break;
                }
            }

            return bSupports;
        }

        #endregion


        #region IDisposable Pattern
        /// <summary>
        /// Releases the report, then suppresses the finalizer, which would have nothing left to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a disposing call releases the report, so the finalizer never touches another
        /// managed object. Both paths mark the instance as disposed, so repeat calls return at
        /// once.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_alreadyDisposed) return;

            if (isDisposing)
            {
                UnloadReport();
            }

            _alreadyDisposed = true;
        }
        #endregion
    }

}
