/*
 * Static helpers for the report side of the program: listing installed applications and their
 * report designs, finding a report's type by title, building and parsing an XML report identifier,
 * turning data tables and secure strings into plain text, deriving numeric field limits, and
 * formatting exceptions into error and trace lists. The application and design helpers query their
 * providers afresh on every call, and only the security-enabled flag is read once, when the class
 * is first used. BuildUniqueIdentifier writes the identifier string that ParseReportIdentifier
 * reads back into its two parts.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using System.IO;
using Sage.Data.CRE;
using Sage.Business.Reporting;
using Sage.AOF;
using Sage.Data.AOF;
using Sage.Data.AOF.Common;
using System.Data;
using Sage.GoldInterop;
using System.Xml.Linq;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.ApplicationAccessor;
using Sage.CRE.CloudConnector.Integration.Interfaces;

using System.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    public static class Utility
    {
        #region Variables

        // Cache this so we don't have to keep asking the tsxCoreManaged library
        private static bool _cachedSecurityEnabled = tsxCore.IsSecurityEnabled();

        public static short XK_ENTIRE = 0;
        public static short JC_JOB = 16;
        public static string JobString = "Job";
        public static short AP_VENDOR = 6;
        public static string VendorString = "Vendor";
        public static string NotSpecifiedString = "na";
        #endregion

        #region xml-related Declarations
        /// <summary>
        /// Element and attribute names shared by BuildUniqueIdentifier and ParseReportIdentifier;
        /// changing them makes identifiers built before the change unparseable.
        /// </summary>
        private const string xmlElementUniqueID = "UniqueID";
        private const string xmlAttributeApplicationAbbr = "ApplicationAbbr";
        private const string xmlAttributeReportName = "ReportName";
        #endregion

        #region Methods

        /// <summary>
        /// GetInstalledApplicationsList
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> GetInstalledApplicationsList()
        {
            // Each pair is abbreviation then display name, in the order the installed-application
            // list returns them; duplicates are kept.
            List<KeyValuePair<string, string>> validApps = new List<KeyValuePair<string, string>>();
            tsxInstalledApps installedApps = new tsxInstalledApps();
            tsxInstalledApps.tsInstalledAppInfo[] applications = installedApps.GetApplicationInfo();

            // Filter out any apps that we are not EIS-enabled for
            foreach (var a in applications)
            {
                // Must always include the AB application, even though it is not one that can
                // be modified by the user.
                if (a.EIS_Enabled || a.Abbreviation.Equals("AB", StringComparison.CurrentCultureIgnoreCase))
                    validApps.Add(new KeyValuePair<string, string>(a.Abbreviation, a.DisplayName));
            }
            return validApps;
        }

        /// <summary>
        /// GetAppName
        /// </summary>
        /// <param name="appAbbr"></param>
        /// <returns></returns>
        public static string GetAppName(string appAbbr)
        {
            // Rebuilds the full application list on every call; the key match is exact and
            // case-sensitive, unlike the AB check above, and an unknown abbreviation gives an
            // empty string.
            List<KeyValuePair<string, string>> apps = GetInstalledApplicationsList();
            foreach (var app in apps)
            {
                if (app.Key == appAbbr)
                    return app.Value;
            }
            return "";
        }
        
        /// <summary>
        /// Pairs a report title with its type label; both values are fixed at construction and
        /// exposed read-only.
        /// </summary>
        public class ReportBasicInfo
        {
             private string _title;
             private string _typeDesc;

             public string Title
             {
                 get { return this._title; }
             }
             public string TypeDesc
             {
                 get { return this._typeDesc; }
             }
             public ReportBasicInfo(string title, string typeDesc)
             {
                 this._title = title;
                 this._typeDesc = typeDesc;
             }
        }
        
        /// <summary>
        /// GetReportBasicInfosForApp
        /// </summary>
        /// <param name="appAbbr"></param>
        /// <returns></returns>
        public static List<ReportBasicInfo> GetReportBasicInfosForApp(string appAbbr)
        {
            // One entry per design in provider order; a null or empty collection gives an empty
            // list.
            List<ReportBasicInfo> reportBasicInfos = new List<ReportBasicInfo>();

            MnuDesignProvider provider = new MnuDesignProvider();
            IDesignInfoCollection reports = provider.DesignsFromAppAbbreviation(appAbbr);

            if (reports != null && reports.Count > 0)
            {
                foreach (IDesignInfo report in reports)
                {
                    // The numeric report type is mapped to the enum and then to one of four
                    // labels; any enum value other than the three named ones, including an
                    // undefined one, becomes "Unknown".
                    ReportTypeEnum repType = ReportListItemElement.ReportTypeIntToEnum(report.ReportType);
                    if (repType == ReportTypeEnum.Crystal)
                    {
                        reportBasicInfos.Add(new ReportBasicInfo(report.Title, "Crystal"));
                    }
                    else if (repType == ReportTypeEnum.Timberline)
                    {
                        reportBasicInfos.Add(new ReportBasicInfo(report.Title, "Timberline"));
                    }
                    else if (repType == ReportTypeEnum.Special)
                    {
                        reportBasicInfos.Add(new ReportBasicInfo(report.Title, "Special"));
                    }
                    else
                    {
                        reportBasicInfos.Add(new ReportBasicInfo(report.Title, "Unknown"));
                    }
                }
            }
            return reportBasicInfos;
        }

        /// <summary>
        /// GetReportType
        /// </summary>
        /// <param name="applicationAbbr"></param>
        /// <param name="reportName"></param>
        /// <returns></returns>
        public static ReportTypeEnum GetReportType(string applicationAbbr, string reportName)
        {
            // Stays UndefinedType when no design matches or the collection is null or empty.
            ReportTypeEnum type = ReportTypeEnum.UndefinedType;
            MnuDesignProvider provider = new MnuDesignProvider();
            IDesignInfoCollection reports = provider.DesignsFromAppAbbreviation(applicationAbbr);
            if (reports != null && reports.Count > 0)
            {
                foreach (IDesignInfo report in reports)
                {
                    // The title match ignores case under the current culture, and the first
                    // matching design wins.
                    if (report.Title.Equals(reportName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        type = ReportListItemElement.ReportTypeIntToEnum(report.ReportType);
                        break;
                    }
                }
            }
            return type;
        }


        
        /// <summary>
        /// ToStringAsXml
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ToStringAsXml(DataTable dt)
        {
            // Only the rows are written, without the schema, so the output carries values but no
            // column types.
            StringWriter sw = new StringWriter(System.Globalization.CultureInfo.CurrentCulture);
            dt.WriteXml(sw, XmlWriteMode.IgnoreSchema);
            return sw.ToString();
        }

        /// <summary>
        /// ToUnencryptedString
        /// </summary>
        /// <param name="secureString"></param>
        /// <returns></returns>
        public static string ToUnencryptedString(SecureString secureString)
        {
            // Null input returns an empty string rather than null.
            String toUnencryptedString = "";

            if (secureString != null)
            {
                IntPtr ptrGlobalUnicode = IntPtr.Zero;
                try
                {
                    // The secure text is copied into unmanaged memory and then into a managed
                    // string; the finally zeroes and frees the unmanaged copy even if the
                    // conversion throws.
                    ptrGlobalUnicode = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(secureString);
                    toUnencryptedString = System.Runtime.InteropServices.Marshal.PtrToStringUni(ptrGlobalUnicode);
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptrGlobalUnicode);
                }
            }
            else
            {
                return toUnencryptedString;
            }
            return toUnencryptedString;
        }

        /// <summary>
        /// IsSecurityEnabled
        /// </summary>
        /// <returns></returns>
        public static bool IsSecurityEnabled()
        {
            // Returns the value read when the class was first initialized; later changes in the
            // core library are not seen.
            return _cachedSecurityEnabled;
        }

        /// <summary>
        /// InitializeUser
        /// </summary>
        /// <param name="dataFolder"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool InitializeUser(string dataFolder, string username, SecureString password)
        {
            // Starts at -1 so an unset result is not success; only a return of 0 counts as
            // success, and any exception is reported as false without detail.
            int nResult = -1;
            try
            {
                nResult = tsxCore.InitializeSkyfire(dataFolder, username, Utility.ToUnencryptedString(password));
            }
            catch
            {
                return false;
            }
            return (nResult == 0);
        }

        #region *** For Unique ID ***

        /// <summary>
        /// BuildUniqueIdentifier -- determines the string that should be used for the unique identifier
        /// </summary>
        /// <param name="applicationAbbr"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string BuildUniqueIdentifier(string applicationAbbr, string name)
        {
            // Example: "JC" and "Cost Report" give <UniqueID ApplicationAbbr="JC" ReportName="Cost
            // Report" />, with XML escaping keeping quotes or ampersands in the name intact; a
            // null argument throws.
            XElement element = new XElement(xmlElementUniqueID, new XAttribute(xmlAttributeApplicationAbbr, applicationAbbr),
                new XAttribute(xmlAttributeReportName, name));
            return element.ToString();
        }

        /// <summary>
        /// ParseReportIdentifier
        /// </summary>
        /// <param name="reportIdentifier"></param>
        /// <param name="applicationAbbr"></param>
        /// <param name="reportName"></param>
        public static void ParseReportIdentifier(string reportIdentifier, out string applicationAbbr, out string reportName)
        {
            // Both outputs default to empty strings so callers get empty values on bad input
            // instead of an exception.
            applicationAbbr = "";
            reportName = "";
            try
            {
                // Any parse failure or missing attribute is swallowed; if the abbreviation was
                // read before the failure, applicationAbbr keeps it while reportName stays empty.
                XElement element = XElement.Parse(reportIdentifier);
                applicationAbbr = element.Attribute(xmlAttributeApplicationAbbr).Value;
                reportName = element.Attribute(xmlAttributeReportName).Value;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region *** Math functions ***

        /// <summary>
        /// CalculateMaxValue
        /// </summary>
        /// <param name="numDigits"></param>
        /// <param name="numDecimalPlaces"></param>
        /// <returns></returns>
        public static decimal CalculateMaxValue(ushort numDigits, ushort numDecimalPlaces)
        {
            // Largest value with numDigits digits in total and numDecimalPlaces of them after the
            // point: for 5 and 2 this is 10^3 - 10^-2 = 999.99.
            decimal dBase = (decimal)Math.Pow(10.0, numDigits - numDecimalPlaces);
            // The smallest step at this precision, for example 0.01 for two places.
            decimal dDecimal = (decimal)Math.Pow(10.0, -numDecimalPlaces);
            return dBase - dDecimal;
        }


        /// <summary>
        /// CalculateMinValue
        /// </summary>
        /// <param name="numDigits"></param>
        /// <param name="numDecimalPlaces"></param>
        /// <param name="isSigned"></param>
        /// <param name="isDisallowZero"></param>
        /// <returns></returns>
        public static decimal CalculateMinValue(ushort numDigits, ushort numDecimalPlaces, bool isSigned, bool isDisallowZero)
        {
            // Zero is the result for unsigned fields that allow zero; signed fields mirror the
            // maximum, e.g. -999.99 for 5 digits and 2 places, and unsigned fields that disallow
            // zero start one step above zero, e.g. 0.01.
            decimal dMinValue = new decimal(0);
            // isSigned takes precedence, so isDisallowZero is ignored whenever isSigned is true.
            if (isSigned)
            {
                dMinValue = new decimal(-1) * CalculateMaxValue(numDigits, numDecimalPlaces);
            }
            else if (isDisallowZero)
            {
                decimal dDecimal = (decimal)Math.Pow(10.0, -numDecimalPlaces);
                dMinValue += dDecimal;
            }
            return dMinValue;
        }
        #endregion

        /// <summary>
        /// FormatExceptionText -- composes a consistent format for exception information without
        /// disclosing (something like) a stack trace to the user, but including it for a log
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="_extraDescription"></param>
        public static void FormatExceptionText(Exception ex, string _extraDescription,
            ref List<ErrorInformation> errors)
        {
            // Passing a null traces list makes the full overload add only to errors.
            List<string> traces = null;
            FormatExceptionText(ex, _extraDescription, ref errors, ref traces);
        }

        /// <summary>
        /// FormatExceptionText
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="_extraDescription"></param>
        /// <param name="traces"></param>
        public static void FormatExceptionText(Exception ex, string _extraDescription,
            ref List<string> traces)
        {
            // A null errors list makes the full overload put the full exception text into traces
            // instead.
            List<ErrorInformation> errors = null;
            FormatExceptionText(ex, _extraDescription, ref errors, ref traces);
        }

        /// <summary>
        /// FormatExceptionText
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="_extraDescription"></param>
        /// <param name="errors"></param>
        /// <param name="traces"></param>
        public static void FormatExceptionText(Exception ex, string _extraDescription,
            ref List<ErrorInformation> errors, ref List<string> traces)
        {
            // Fills whichever lists are non-null: errors gets one entry pairing the
            // description-prefixed exception text with a user-facing message, and traces gets that
            // full text only when errors is null, then the message, inner message, source and
            // stack trace.
            string extraDescr = "";
            if (_extraDescription != null)
            {
                extraDescr = _extraDescription;
            }
            if (errors != null)
            {
                string friendlyMessage = ex.Message;
                // Messages containing a known fragment are replaced with fixed resource text; the
                // connection check runs second, so it wins when both fragments appear, and other
                // messages pass through unchanged.
                if (friendlyMessage.Contains(StringResource.FailedToRetrieveDataError))
                {
                    friendlyMessage = StringResource.FailedToRetrieveDataError + " " +
                        StringResource.FailedToRetrieveData_AdditionalVerbiage;
                }
                if (friendlyMessage.Contains(StringResource.FailedToOpenTheConnection))
                {
                    friendlyMessage = StringResource.FailedToOpenTheConnection;
                }
                // add to error list: include exception text to "technical description"
                // only include the friendly message as the friendly message
                errors.Add(new Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts.ErrorInformation(extraDescr + ex.ToString(), friendlyMessage));
            }
            else if (traces != null)
            {
                traces.Add(extraDescr + ex.ToString());
            }
            // Runs even when errors was filled, so with both lists given traces gets the detail
            // lines but not the full exception text; an exception that was never thrown adds a
            // null stack-trace entry.
            if (traces != null)
            {
                traces.Add(ex.Message);
                if (ex.InnerException != null)
                {
                    traces.Add(ex.InnerException.Message);
                }
                traces.Add(ex.Source);
                traces.Add(ex.StackTrace);
            }
        }
         
        #endregion

    }
}
