/*
 * Opens a connection to accounting company data for a given user: a core connection only, or a
 * full company connection when a data folder path is given. The core step sets up a session. If
 * security is enabled, it then checks the credentials with a native login and logout, and on
 * failure asks the user service for the reason and throws a matching error. The accounting step
 * runs the core step first, then checks that the folder exists and that the user may use it. It
 * then opens the folder read-only, publishes the company and opens the native data connection.
 * Dispose closes the folder, ends the native connection and removes the cached session.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using Sage.ApplicationServices.UI;
using Sage.Business.AOF;
using Sage.Business.Security;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.Data.AOF;
using Sage.Data.CRE;
using Sage.Data.CRE.Transactional;
using Sage.IO;

namespace Sage.MINOVIO.ReportAccessor
{
    //========================================================================
    /// <summary>
    ///		This class establishes a data connection with an accounting company
    /// </summary>
    public class DataConnectionProvider: IDisposable
    {
        /// <summary>
        /// All native calls below resolve from this library, which must be loadable the first time
        /// one of them runs.
        /// </summary>
        private const string tsReportMenuAccessorDllName = "tsReportMenuAccessor.dll";

        /// <summary>
        /// Each import returns a one-byte boolean, hence the I1 marshalling.
        /// </summary>
        [DllImport(tsReportMenuAccessorDllName)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EstablishDataConnection(string dataFolderPath, string username, string password);

        [DllImport(tsReportMenuAccessorDllName)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LoginOperator(string username, string password);

        [DllImport(tsReportMenuAccessorDllName)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool LogoutOperator();

        [DllImport(tsReportMenuAccessorDllName)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool TerminateDataConnection();

        //----------------------------------------
        //    Members
        //----------------------------------------
        private string _username;
        /// <summary>
        /// Kept as a SecureString and converted to plain text only where each call needs it.
        /// </summary>
        private SecureString _password; 
        private string _dataFolderPath;
        private bool _alreadyDisposed;
        /// <summary>
        /// Opened in EstablishAccountingConnection and closed in Dispose. A second connect on the
        /// same object reuses it.
        /// </summary>
        private DataFolder _dataFolder;

        /// <summary>
        /// Only stores the credentials; nothing connects until EstablishConnection runs.
        /// </summary>
        public DataConnectionProvider(string username, SecureString password, string dataFolderPath)
        {
            _username = username;
            _password = password;
            _dataFolderPath = dataFolderPath;
        }

        /// <summary>
        /// With false, Dispose skips the folder and session cleanup but still ends the native data
        /// connection.
        /// </summary>
        ~DataConnectionProvider()
        {
            // The application is about to exit so this dtor may not get called.
            Dispose(false);
        }

        /// <summary>
        /// A null or empty path means a core connection only. Every failure reaches the caller as
        /// an exception.
        /// </summary>
        public void EstablishConnection()
        {
            // if no data folder path is provided, just establish a core connection
            if (string.IsNullOrEmpty(_dataFolderPath))
            {
                EstablishCoreConnection();
            }
            else
            {
                EstablishAccountingConnection();
            }
        }

        /// <summary>
        /// Sets the rls flag on the company folder connection of the session returned by the
        /// factory, not on anything held by an instance.
        /// </summary>
        public static void SetRecordLevelSecurityFlag(bool useRLS)
        {
            // By default, queries will use Record Level Security (RLS), so establish setting here
            Sage.Data.CRE.CRESession coreSession = Sage.Data.CRE.CRESessionFactory.GetCRESession();
            ((ConnectionInfo)coreSession.CompanyDataFolderConnection).SetFlag("rls", useRLS);
        }

        #region Private Methods

        /// <summary>
        ///		Make an CORE data connection and check user permissions 
        /// </summary>
        private void EstablishCoreConnection()
        {
            bool isLoginValid = false;

            //Establish a core connection to the database that the user and password provides have access to.
            var session = CRESessionFactory.GetCRESession();
            session.UserName = _username;
            // From here on, the session holds the password as plain text.
            session.Password = Utility.ToUnencryptedString(_password);
            // The core connection is made before the credentials are checked, so the checks below
            // run against this session.
            ConnectionProvider.EstablishCoreConnection(session);

            //Validate the login credentials given by the user
            if (Utility.IsSecurityEnabled())
            {
                // Check if the username is null, may need more advanced check for UI
                if (string.IsNullOrEmpty(_username))
                {
                    // An empty user name is rejected before any login attempt.
                    throw new DataConnectionProviderException(StringResource.UsernamePasswordError);
                }
                try
                {
                    // A successful login is followed by a logout. The credentials count as valid
                    // only if both calls return true, and any exception from the native calls
                    // counts as invalid.
                    isLoginValid = LoginOperator(session.UserName, session.Password);
                    if (isLoginValid)
                    {
                        isLoginValid = LogoutOperator();
                    }
                }
                catch (Exception)
                {
                    isLoginValid = false;
                }

                if (!isLoginValid)
                {
                    // Reached only after the native check has failed; the user service is asked
                    // why, so the error message can say so.
                    UserServices.UserError result;
                    UserServices userService = null;
                    try
                    {
                        userService = new UserServices();
                        userService.EntityService = EntityServiceFactory.Create(session);
                        userService.UserIdentifier = _username;
                        userService.ClearTextPassword = _password;
                        userService.ValidateCredentials(UserServices.AuthenticationIdentifier.Recent);
                        result = userService.GetLastAuthenticationError();
                    }
                    catch (Exception ex)
                    {
                        // A failure inside the user service is wrapped, with the original
                        // exception kept as the inner exception.
                        throw new DataConnectionProviderException(StringResource.SecurityComponentError, ex);
                    }

                    // Disabled, expired and locked accounts each get their own message naming the
                    // user. Any other result gives the generic user name or password error.
                    if (result == UserServices.UserError.Disabled)
                    {
                        throw new DataConnectionProviderException(string.Format(StringResource.AccountDisabled,
                                                                                _username));
                    }
                    if (result == UserServices.UserError.PasswordExpired)
                    {
                        throw new DataConnectionProviderException(string.Format(StringResource.PasswordExpired,
                                                                                _username));
                    }
                    if (result == UserServices.UserError.AccountLocked)
                    {
                        throw new DataConnectionProviderException(string.Format(StringResource.AccountLocked, _username));
                    }
                    throw new DataConnectionProviderException(StringResource.UsernamePasswordError);
                }
            }
            else
            {
                // A core connection without security enabled is refused outright.
                throw new DataConnectionProviderException(StringResource.SecurityNotEnabledError);
            }
        }

        /// <summary>
        ///		Make an ACCOUNTING data connection and check user permissions 
        /// </summary>
        private void EstablishAccountingConnection()
        {
            // The catch blocks here only rethrow, so every exception reaches the caller unchanged.
            try
            {
                // The core step runs first, so credential errors are raised before the folder is
                // checked.
                EstablishCoreConnection();

                // Check that the folder provided exists 
                if (!Directory.Exists(_dataFolderPath))
                {
                    throw new DataConnectionProviderException(string.Format(StringResource.PathForCompanyError,
                                                                            _dataFolderPath));
                }

                // Check if given user has access to the data folder provided
                if (UserHasAccessToDataFolder())
                {
                    try
                    {
                        // Reuses a folder opened by an earlier call on this object.
                        if (_dataFolder == null)
                        {
                            // Open up the given data folder
                            _dataFolder = new DataFolder(_dataFolderPath, CursorMode.ReadOnly, _username,
                                                         Utility.ToUnencryptedString(_password));
                        }

                        //Publish the current company name and data connection to the transaction database system
                        var publishCmpInfo = new PublishCompanyInformation();
                        // The company is published before the native data connection is made.
                        publishCmpInfo.PublishCompany("", _dataFolderPath, _username, Utility.ToUnencryptedString(_password));

                        // A false return from the native call becomes an error that names the
                        // folder.
                        if (!EstablishDataConnection(_dataFolderPath, _username, Utility.ToUnencryptedString(_password)))
                        {
                            throw new DataConnectionProviderException(string.Format(StringResource.LoginOrDataFolderAccessError,
                                                                                    _dataFolderPath));
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new DataConnectionProviderException(string.Format(StringResource.DataFolderAccessError,
                                                                            _dataFolderPath));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// An application administrator may use any folder. Other users need the folder to appear
        /// in the list of folders returned for them.
        /// </summary>
        private bool UserHasAccessToDataFolder()
        {
            bool hasAccess = false;
            DataConnectionVerifier allFoldersVerifier = new DataConnectionVerifier();
            bool result = allFoldersVerifier.ValidApplicationAdministrator(_username).IsValid;
          
            if (result)
            {
                hasAccess = true;
            }
            else
            {
                // On this path result is always false.
                var dataFolderListProvider = new DataFolderListProvider(_username, _password, result);
                Connection[] dataFolderList = dataFolderListProvider.GetDataFolderList();

                if (dataFolderList != null && dataFolderList.Length > 0)
                {
                    foreach (Connection connection in dataFolderList)
                    {
                        // The listed connections end with a separator, so the comparison uses a
                        // copy of the path with one added. For example, C:\Data\Co becomes
                        // C:\Data\Co\, which matches an entry C:\DATA\CO\ because the comparison
                        // ignores case.
                        var dataFolderPath = _dataFolderPath; //add trailing separator
                        PathUtils.AddTrailingSeparator(ref dataFolderPath); //remote calls include trailing separator
                        if (connection.ConnectionInformation.Equals(dataFolderPath, StringComparison.CurrentCultureIgnoreCase)) 
                        {
                            hasAccess = true;
                            break;
                        }
                    }
                }
            }
            return hasAccess;
        }

        #endregion

        #region Internal Exception Class

        /// <summary>
        /// Private, so callers can catch it only as Exception.
        /// </summary>
        private class DataConnectionProviderException: Exception
        {
            public DataConnectionProviderException(string message): base(message)
            {
            }

            public DataConnectionProviderException(string message, Exception innerException) : base(message, innerException)
            {
            }
        }

        #endregion
      
        #region IDisposable Pattern
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The folder and the working set are touched only when disposing. The native connection is
        /// terminated on both paths, including from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_alreadyDisposed) return;

            if (isDisposing && _dataFolder != null)
            {
                _dataFolder.Close();
                _dataFolder = null;
            }

            TerminateDataConnection();

            if (isDisposing)
            {
                var workingSet = new Sage.AOF.WorkingSet();
                //Need to remove session from working set, otherwise when a new data connection is created 
                //with the accounting session, the old session will be retrieved from working set.
                if (workingSet.Contains(Sage.AOF.Constants.Session, Sage.AOF.WorkingSetScope.ThreadGroup))
                    workingSet.RemoveValue(Sage.AOF.Constants.Session, Sage.AOF.WorkingSetScope.ThreadGroup);
                // The working set object is released right after its one use.
                workingSet.Dispose();
            }

            _alreadyDisposed = true;
        }
        #endregion

    }

}
