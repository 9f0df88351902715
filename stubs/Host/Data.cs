/*
 * Stand-in for the accounting host's data assemblies: the process-wide working set, the session,
 * the core connection, data folders, companies and their data folders, security role activities,
 * and the stored procedures, whose results are the tables <data folder>/<procedure>.tsv.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Sage.AOF;
using Sage.Configuration;
using Sage.Data.AOF;
using Sage.Data.AOF.Common;

namespace Sage.AOF
{
    public enum WorkingSetScope
    {
        ThreadGroup
    }

    public static class Constants
    {
        public const string Session = "Session";
    }

    /// <summary>
    /// Every instance reads and writes the one store of the process.
    /// </summary>
    public class WorkingSet : IDisposable
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool Contains(string key, WorkingSetScope scope)
        {
            return values.ContainsKey(scope + ":" + key);
        }

        public object GetValue(string key, WorkingSetScope scope)
        {
            object value;
            return values.TryGetValue(scope + ":" + key, out value) ? value : null;
        }

        public void SetValue(string key, WorkingSetScope scope, object value)
        {
            values[scope + ":" + key] = value;
        }

        public void RemoveValue(string key, WorkingSetScope scope)
        {
            values.Remove(scope + ":" + key);
        }

        /// <summary>
        /// The values belong to the process, not to this instance, so they stay.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Sage.Data
{
    public enum DescriptionModeEnum
    {
        Code,
        Description
    }
}

namespace Sage.Data.AOF.Common
{
    public interface IConnectionInfo
    {
        string DataFolderPath { get; }
    }
}

namespace Sage.Data.AOF
{
    public enum CursorMode
    {
        ReadOnly
    }

    public interface IDbCommands
    {
        string Command(string commandName);
    }

    public class ConnectionInfo : IConnectionInfo
    {
        private readonly Dictionary<string, bool> _flags = new Dictionary<string, bool>();

        public ConnectionInfo(string dataFolderPath)
        {
            DataFolderPath = dataFolderPath;
        }

        public string DataFolderPath { get; }

        public void SetFlag(string name, bool value)
        {
            _flags[name] = value;
        }
    }

    public class DataAccessor
    {
        private readonly IConnectionInfo _connection;

        public DataAccessor(IConnectionInfo connection)
        {
            _connection = connection;
        }

        /// <summary>
        /// The command reads CALL assembly;type;procedure. The result is the table
        /// procedure.tsv of the connection's data folder.
        /// </summary>
        public DataTable GetDataTable(string command, WorkingSet workingSet)
        {
            string procedure = command.Substring(command.LastIndexOf(';') + 1);
            string path = Path.Combine(_connection.DataFolderPath, procedure + ".tsv");
            if (!File.Exists(path))
            {
                throw new Exception("The table " + procedure + " is not available in this Sage CRE data provider connection.");
            }
            return HostTables.Read(path);
        }
    }
}

namespace Sage.Data.CRE
{
    public class CRESession
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public IConnectionInfo CompanyDataFolderConnection { get; set; }
    }

    public static class CRESessionFactory
    {
        /// <summary>
        /// The session kept in the working set; a new one is kept there when there is none.
        /// </summary>
        public static CRESession GetCRESession()
        {
            var workingSet = new WorkingSet();
            var session = workingSet.GetValue(Constants.Session, WorkingSetScope.ThreadGroup) as CRESession;
            if (session == null)
            {
                session = new CRESession();
                workingSet.SetValue(Constants.Session, WorkingSetScope.ThreadGroup, session);
            }
            return session;
        }
    }

    public static class ConnectionProvider
    {
        public static void EstablishCoreConnection(CRESession session)
        {
            if (!Directory.Exists(HostTables.SharedFolder))
            {
                throw new Exception("Failed to open the connection to the database. " + HostTables.SharedFolder + " does not exist.");
            }
            new WorkingSet().SetValue(Constants.Session, WorkingSetScope.ThreadGroup, session);
        }
    }

    /// <summary>
    /// An open data folder: while it is open, the current session's company data folder
    /// connection points at it.
    /// </summary>
    public class DataFolder
    {
        private CRESession _session;
        private IConnectionInfo _previousConnection;

        public DataFolder(string path, CursorMode mode, string userName, string password)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("The data folder " + path + " does not exist.");
            }
            _session = CRESessionFactory.GetCRESession();
            _previousConnection = _session.CompanyDataFolderConnection;
            _session.CompanyDataFolderConnection = new ConnectionInfo(path);
        }

        public void Close()
        {
            _session.CompanyDataFolderConnection = _previousConnection;
        }
    }

    public class Connection
    {
        public Connection(string id, string name, string connectionInformation)
        {
            Id = id;
            Name = name;
            ConnectionInformation = connectionInformation;
        }

        public string Id { get; }
        public string Name { get; }
        public string ConnectionInformation { get; }

        public override bool Equals(object obj)
        {
            var other = obj as Connection;
            return other != null && other.Id == Id && other.Name == Name &&
                   other.ConnectionInformation == ConnectionInformation;
        }

        public override int GetHashCode()
        {
            return (Id + "|" + Name + "|" + ConnectionInformation).GetHashCode();
        }
    }

    public class DataFolderHintPath
    {
        public DataFolderHintPath(string dataFolderPath)
        {
            DataFolderPath = dataFolderPath;
        }

        public string DataFolderPath { get; }
    }

    public class Company
    {
        public List<DataFolderHintPath> DataFolders { get; } = new List<DataFolderHintPath>();
    }

    public class CompanyList
    {
        public List<Company> Companies { get; } = new List<Company>();

        /// <summary>
        /// One company per Company value of Shared/Companies.tsv, with its data folders.
        /// </summary>
        public static CompanyList GetList()
        {
            var list = new CompanyList();
            var byName = new Dictionary<string, Company>();
            foreach (DataRow row in HostTables.ReadShared("Companies.tsv").Rows)
            {
                Company company;
                if (!byName.TryGetValue(row["Company"].ToString(), out company))
                {
                    company = new Company();
                    byName.Add(row["Company"].ToString(), company);
                    list.Companies.Add(company);
                }
                company.DataFolders.Add(new DataFolderHintPath(HostTables.DataFolderPath(row["DataFolderPath"].ToString())));
            }
            return list;
        }
    }
}

namespace Sage.Data.CRE.Marshal
{
    public static class DataHelpers
    {
        public static DataTable GetSecurityRoleActivitiesForCompany()
        {
            return HostTables.ReadShared("RoleActivities.tsv");
        }

        public static DataTable GetRolesForSecurityUser(string userName)
        {
            DataTable roles = HostTables.ReadShared("UserRoles.tsv");
            DataTable userRoles = roles.Clone();
            foreach (DataRow row in roles.Rows)
            {
                if (string.Equals(row["User"].ToString(), userName, StringComparison.OrdinalIgnoreCase))
                {
                    userRoles.ImportRow(row);
                }
            }
            return userRoles;
        }

        public static bool IsSecurityRoleActivityAccessible(DataTable userRoles, DataRow roleActivity, bool validAppAdmin)
        {
            if (validAppAdmin || !Sage.GoldInterop.tsxCore.IsSecurityEnabled())
            {
                return true;
            }
            if (userRoles != null)
            {
                foreach (DataRow role in userRoles.Rows)
                {
                    if (role["Role"].ToString() == roleActivity["Role"].ToString())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the row's DataFolderId is a whole number that Shared/Companies.tsv lists; gives
        /// that number and the folder's path with a trailing separator.
        /// </summary>
        public static bool IsValidDataFolder(DataRow roleActivity, out string dataFolderId, out string dataFolderPath)
        {
            dataFolderId = string.Empty;
            dataFolderPath = string.Empty;
            int id;
            if (!int.TryParse(roleActivity["DataFolderId"].ToString(), out id))
            {
                return false;
            }
            foreach (DataRow row in HostTables.ReadShared("Companies.tsv").Rows)
            {
                int companyFolderId;
                if (int.TryParse(row["DataFolderId"].ToString(), out companyFolderId) && companyFolderId == id)
                {
                    dataFolderId = id.ToString();
                    dataFolderPath = HostTables.DataFolderPath(row["DataFolderPath"].ToString());
                    return true;
                }
            }
            return false;
        }
    }
}

namespace Sage.Data.CRE.Transactional
{
    public class PublishCompanyInformation
    {
        /// <summary>
        /// Records the company in the working set, beside the session it was published for.
        /// </summary>
        public void PublishCompany(string companyName, string dataFolderPath, string userName, string password)
        {
            new WorkingSet().SetValue("PublishedCompany", WorkingSetScope.ThreadGroup, companyName + "|" + dataFolderPath);
        }
    }
}

namespace Sage.IO
{
    public static class PathUtils
    {
        public static void AddTrailingSeparator(ref string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path += Path.DirectorySeparatorChar;
            }
        }
    }
}
