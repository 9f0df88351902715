/*
 * Implements IEntityRetrieval, returning jobs, vendors and contacts from a company data folder
 * along with a hash of the records returned. Each public method follows the same order. It
 * subscribes the shared-folder assembly resolver, checks the folder, opens a
 * DataConnectionProvider and calls the matching list provider. Next it disposes the connection if
 * it was opened, then builds a success response showing whether the hash matches the one passed
 * in. Otherwise it builds an error response with the collected errors and a five-minute TimeSpan.
 * The static sharedPath is resolved once, and the resolver reads it for every assembly it loads.
 */
using System;
using System.Collections.Generic;
using Sage.CRE.CloudConnector.Integration.Interfaces;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Business.CRE;
using Sage.Configuration;
using Sage.Logging;
using System.Runtime.Serialization;
using System.Security;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// top level object for this class library.  This is the first thing that the cloud connector does when it loads
    /// this class library.  As the methods in this class are called, it will in turn call other objects to do work.
    /// </summary>
    public class EntityRetriever : IEntityRetrieval
    {
        private static string sharedPath = PathRegistrar.ResolveUrl("tspath://shared");

        public GetJobsResponse GetJobs(string username, SecureString password, string dataFolderPath, string hashValue)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // The handler is removed before it is added, so repeated calls keep one subscription.
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            Job[] jobs = null;
            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> warnings = new List<string>();
            bool success = true;

            // CheckDataFolder can only clear success. When it does, no connection is attempted and
            // the method returns the error response below.
            CheckDataFolder(dataFolderPath, errors, ref success);
            if (success)
            {                
                var cp = new DataConnectionProvider(username, password, dataFolderPath);

                // This is set only after EstablishConnection returns. If the connection attempt
                // throws, the finally block does not dispose the provider.
                bool connected = false;
                try
                {
                    cp.EstablishConnection();
                    // Turn off record level security since the hash code for Jobs should not be based
                    // on the user's security settings
                    DataConnectionProvider.SetRecordLevelSecurityFlag(false);
                    connected = true;
                    jobs = JobListProvider.GetJobs();
                }
                catch (Exception ex)
                {
                    // The exception is converted into entries in errors and warnings. Setting
                    // success to false sends control to the error branch below.
                    Utility.FormatExceptionText(ex, "", ref errors, ref warnings);
                    success = false;
                }
                finally
                {
                    if (connected)
                        cp.Dispose();
                }
            }

            if (success)
            {
                string retrievedHash = ReportListBuilder.GenerateHashCode(jobs).ToString();
                // The hashes are compared as text. A caller that passes back the hash string from
                // an earlier response gets true as the third constructor argument if the current
                // records hash to the same value.
                bool hashChanged = retrievedHash != hashValue;

                return new GetJobsResponse(warnings, retrievedHash, !hashChanged, jobs);
            }
            else
            {
                // On failure the response carries no hash and no records, only the errors, the
                // warnings and a five-minute TimeSpan.
                return new GetJobsResponse(errors, new TimeSpan(0, 5, 0), warnings);
            }
        }

        /// <summary>
        /// Fails when the path is null, empty, or not an existing directory. The error text is
        /// formatted with that path, using an empty string in place of null, and is used as both
        /// the message and the details of the ErrorInformation.
        /// </summary>
        private static void CheckDataFolder(string dataFolderPath, List<ErrorInformation> errors, ref bool success)
        {
            if (String.IsNullOrEmpty(dataFolderPath) || !Directory.Exists(dataFolderPath))
            {
                if (dataFolderPath == null) dataFolderPath = "";

                var detailedText = string.Format(StringResource.PathForCompanyError, dataFolderPath);
                errors.Add(new ErrorInformation(detailedText, detailedText));
                success = false;
            }
        }

        /// <summary>
        /// Follows the same sequence as GetJobs, but never calls SetRecordLevelSecurityFlag.
        /// </summary>
        public GetVendorsResponse GetVendors(string username, SecureString password, string dataFolderPath, string hashValue)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> warnings = new List<string>();

            bool success = true;
            Vendor[] vendors = null;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success)
            {                
                var cp = new DataConnectionProvider(username, password, dataFolderPath);

                bool connected = false;

                try
                {
                    cp.EstablishConnection();
                    // Set only once the connection is established, so the finally block disposes
                    // only a provider that actually connected.
                    connected = true;

                    vendors = VendorListProvider.GetVendors();                    
                }
                catch (Exception ex)
                {
                    Utility.FormatExceptionText(ex, "", ref errors, ref warnings);
                    success = false;
                }
                finally
                {
                    if (connected)
                    {
                        cp.Dispose();
                    }
                }
            }

            if (success)
            {
                string retrievedHash = ReportListBuilder.GenerateHashCode(vendors).ToString();
                bool hashChanged = retrievedHash != hashValue;

                return new GetVendorsResponse(warnings, retrievedHash, !hashChanged, vendors);
            }
            else
            {
                return new GetVendorsResponse(errors, new TimeSpan(0, 5, 0), warnings);
            }
        }

        /// <summary>
        /// Follows the same sequence as GetVendors, except that one provider call fills both the
        /// person array and the company array.
        /// </summary>
        public GetContactsResponse GetContacts(string username, SecureString password, string dataFolderPath, string hashValue)
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveHandler);
            currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveHandler);

            List<ErrorInformation> errors = new List<ErrorInformation>();
            List<string> warnings = new List<string>();

            bool success = true;
            PersonContact[] person = null;
            CompanyContact[] company = null;

            CheckDataFolder(dataFolderPath, errors, ref success);

            if (success)
            {                
                var cp = new DataConnectionProvider(username, password, dataFolderPath);

                bool connected = false;

                try
                {
                    cp.EstablishConnection();
                    connected = true;

                    // Both arrays are filled through ref parameters, and both are hashed below.
                    ContactListProvider.GetContacts(ref person, ref company);
                }
                catch (Exception ex)
                {
                    Utility.FormatExceptionText(ex, "", ref errors, ref warnings);
                    success = false;
                }
                finally
                {
                    if (connected)
                    {
                        cp.Dispose();
                    }
                }
            }

            if (success)
            {
                // The two hash codes are combined with + and the result is turned into text. That
                // text is the value compared with hashValue.
                string retrievedHash = (ReportListBuilder.GenerateHashCode(person) + ReportListBuilder.GenerateHashCode(company)).ToString();
                bool hashChanged = retrievedHash != hashValue;

                // This constructor takes the warnings as an array and expects company contacts
                // before person contacts.
                return new GetContactsResponse(warnings.ToArray(), retrievedHash, !hashChanged, company, person);
            }
            else
            {
                return new GetContactsResponse(errors, new TimeSpan(0, 5, 0), warnings);
            }
        }

        /// <summary>
        /// Loads the requested assembly by its simple name, the text before the first comma, as
        /// &lt;sharedPath&gt;\&lt;name&gt;.dll. An assembly that is not in that folder, such as a
        /// satellite resource assembly, is left unresolved (null) so the runtime's own fallback goes
        /// on. Any other failure is wrapped in EntryRetrieverException.
        /// </summary>
        private static Assembly AssemblyResolveHandler(Object sender, ResolveEventArgs e)
        {
            Assembly returnAssembly = null;
            try
            {
                string[] fullAssemblyInfo = e.Name.Split(',');
                returnAssembly = Assembly.LoadFrom(sharedPath + @"\" + fullAssemblyInfo[0] + ".dll");
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (Exception ex)
            {
                throw new EntryRetrieverException(StringResource.AssemblyError, ex);
            }

            return returnAssembly;
        }

        /// <summary>
        /// Marked Serializable, and the protected constructor is the one used when an instance is
        /// deserialized.
        /// </summary>
        [Serializable()]
        public class EntryRetrieverException : Exception
        {
            public EntryRetrieverException(string message)
                : base(message)
            { }

            public EntryRetrieverException(string message, System.Exception innerException) : base(message, innerException) { }

            protected EntryRetrieverException(
                System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }
    }
}
